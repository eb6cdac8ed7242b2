/*
 * Renders one text field read from the shared scan context as black glyph outlines, drawn one
 * character at a time and optionally rotated by 90, 180 or 270 degrees or wrapped into several
 * rows. The font name and cell size come from the page-layout settings, falling back to the
 * scaler's values, and escapes made of a marker and two hex digits are decoded into text before
 * layout. Each character becomes its own path from TextPathBuilder. In single-line mode the paths
 * are appended to one path; in multi-line mode they go into per-row paths that are then aligned
 * and rotated as a block. The location tracker and the scan context's frame size and origin are
 * shared state that every call advances or widens, even when no Graphics is passed, so a null
 * target still performs the layout bookkeeping.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace TextPathRenderer 
{
	internal class RotatedTextRenderer : BaseLibrary.ProcessorBase
	{
		/// <summary>
		/// The argument must be a Graphics instance or null; any other type makes the cast throw.
		/// With null, nothing is filled, but the tracker, frame size and origin are still updated.
		/// </summary>
		public void Processing(object graphicsObject)
		{
			try 
			{
				Graphics graphics = null;
				if (graphicsObject != null)
				{
					graphics = (Graphics)graphicsObject;
				}
				
				//手动指定的ZPL文本
				string fontName = string.Empty;
				// The ^A font name takes priority. An empty name counts as missing, and the
				// ^CF font name is used instead.
				if (PageLayout.PageLayoutComponent.FontName() != null &&
				   PageLayout.PageLayoutComponent.FontName().Length > 0)
				{
					fontName = PageLayout.PageLayoutComponent.FontName();
				}
				else if (Scaling.SizeScaler.GetFontName() != null)
				{
					// If both sources return null, fontName stays empty and is still handed to
					// FontCache.ResolveEntry.
					fontName = Scaling.SizeScaler.GetFontName();
				}
				
				//转换的尺寸
				bool scaleWidth = true;
				SizeF cellSize = PageLayout.PageLayoutComponent.CellSize();
				// The has-width flag travels with the cell size and becomes the scaleWidth
				// argument to every CreateTextPath call.
				scaleWidth = PageLayout.PageLayoutComponent.HasWidth();
				// An empty cell size falls back to the ^CF cell size and its flag.
				if (cellSize == Size.Empty)
				{
					cellSize = Scaling.SizeScaler.GetCellSize();
					scaleWidth = Scaling.SizeScaler.GetHasFullSpec();
				}
				
				//转换
				string drawStr = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158));
				// An empty field returns here, before any font or path is created and before the
				// tracker moves.
				if (drawStr.Length <= 0) return;
				
				// Escape decoding runs only when the view state is ready and its status string
				// (the marker) occurs in the text. Consecutive escapes are gathered into one byte
				// buffer so that a multi-byte character decodes as a whole.
				if (App.Jobs.Status.ViewState.IsReady() && drawStr.IndexOf(App.Jobs.Status.ViewState.GetStatus()) >= 0)
				{
					int i = 0;
					byte[] buffTxt = new byte[]{};
		        	string orgStr = string.Empty;
					// The marker is treated as a single character: each escape spans exactly three
					// characters and the run check compares one character with the marker.
					while(drawStr.IndexOf(App.Jobs.Status.ViewState.GetStatus(), i) >= 0)
					{
			        	try
			        	{
			        		i = drawStr.IndexOf(App.Jobs.Status.ViewState.GetStatus(), i);
				        	orgStr += drawStr.Substring(i, 3);
				        	string ch_hex = drawStr.Substring(i + 1, 2);
				        	Array.Resize(ref buffTxt, buffTxt.Length + 1);
				        	// The two characters after the marker are parsed as a base-16 byte. A
				        	// non-hex pair throws, and so does a marker too close to the end for
				        	// Substring; either case lands in the catch below.
				        	buffTxt[buffTxt.Length - 1] = Convert.ToByte((Convert.ToInt32(ch_hex, 16)));
				        	// The run ends when the text ends after this escape or the next
				        	// character is not the marker. Only then is the buffer decoded with
				        	// the default encoding and swapped in.
				        	if (drawStr.Length <= i + 3 || 
				        	   drawStr.Substring(i + 3, 1) != App.Jobs.Status.ViewState.GetStatus())
				        	{
					        	string newCh = string.Empty;
					        	newCh = Encodings.DefaultEncodingHolder.DefaultEncoding().GetString(buffTxt);
					        	// After the replacement the decoded text sits where the run began,
					        	// three characters per escape before this last one, so skipping
					        	// its length from there resumes just after it.
					        	i += 3 - orgStr.Length + newCh.Length;
					        	// Replace swaps every occurrence of the gathered run in the text,
					        	// not just this one. For a run of two escapes starting at 5, i is
					        	// 8 at the last one, orgStr has 6 characters, and a 2-character
					        	// result gives i = 8 + 3 - 6 + 2 = 7.
					        	drawStr = drawStr.Replace(orgStr, newCh);
					        	orgStr = string.Empty;
					        	Array.Resize(ref buffTxt, 0);
				        	}else{
				        		i += 3;
				        	}
			        	}catch(Exception ex)
			        	{
			        		// A parse or range failure stops decoding. Runs already replaced stay
			        		// decoded and the rest of the text is left as it was.
			        		Console.WriteLine(ex.Message);
			        		break;
			        	}
		        	}
				}
				
				// Two table strings are removed everywhere in the text before layout, so they take
				// no advance and no glyph.
				drawStr = drawStr.Replace(Resources2.StringTable.Get(15084), "")
					.Replace(Resources2.StringTable.Get(15078), "");
				if (PageLayout.PageLayoutComponent.Rotation() == 270 || 
				    PageLayout.PageLayoutComponent.Rotation() == 180)
				{
					if (!Config.ConfigLoader.GetLoaded())//多行不需要反转字符
					{
						// At 180 and 270 each glyph is turned in place while the tracker still
						// moves forward (right or down), so the character order is reversed to
						// make the turned text read in the right order.
						drawStr = string.Join(string.Empty, drawStr.ToCharArray().Reverse());
					}
				}
				
				//将打印到多行
				int rowCount = 1;
				PointF point = PointF.Empty;
				// The row array is indexed as rowCount - 1, with rowCount starting at 1. Slots are
				// created only when a glyph lands in them, so unused rows stay null and are
				// skipped later.
				GraphicsPath[] rowPaths = new GraphicsPath[Config.ConfigLoader.GetRowCount()];
				GraphicsPath textPath = new GraphicsPath();
				try 
				{
					// The font is sized by cell height and installed as the builder's default;
					// every glyph and measurement below depends on it until it is disposed after
					// the loop.
					Font font = FontMetrics.FontCache.CreateFont(FontMetrics.FontCache.ResolveEntry(fontName), cellSize.Height);
					TextPathRendering.TextPathBuilder.SetDefaultFont(font);
					try
					{
		        		for (int i = 0; i < drawStr.Length; i++)
		        		{
		        			// Each character is built on its own path so it can be rotated and
		        			// placed on its own. The builder's output and measured sizes then
		        			// describe this glyph and are read repeatedly below.
		        			GraphicsPath glyphPath = TextPathRendering.TextPathBuilder.CreateTextPath(drawStr.Substring(i, 1), new SizeF(cellSize.Width, cellSize.Height), scaleWidth);
		        			try 
		        			{
			        			// Per-glyph rotation happens only in single-line mode; multi-line
			        			// rows are rotated together after layout.
			        			if (PageLayout.PageLayoutComponent.Rotation() != 0 && 
			        			   !Config.ConfigLoader.GetLoaded())//多行不需要旋转
					        	{
					        		using (Matrix matrix = new Matrix())
					        		{
						        		float tmpWidth = TextPathRendering.TextPathBuilder.GetOutputSize().Width;
						        		float tmpHeight = TextPathRendering.TextPathBuilder.GetOutputSize().Height;
						        		if (PageLayout.PageLayoutComponent.Rotation() == 90)
						        		{
						        			// The 90 degree pivot x reduces to height / 2 plus the
						        			// tracker X. For a 20 by 30 glyph at (100, 50), the
						        			// pivot is (115, 65), so the turned glyph stays at the
						        			// tracker's top-left.
						        			matrix.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + (tmpHeight - tmpWidth) / 2 + PointerTracking.LocationTracker.Location.X, 
						        			                                                                   tmpHeight / 2 + PointerTracking.LocationTracker.Location.Y));
						        		}
						        		else if (PageLayout.PageLayoutComponent.Rotation() == 180)
						        		{
						        			// For 180, the height is first reduced by twice the
						        			// measured height, which moves the pivot up. With an
						        			// output height of 30 and a measured height of 10, the
						        			// pivot y becomes 5 plus the tracker Y.
						        			tmpHeight -= TextPathRendering.TextPathBuilder.GetMeasuredSize().Height * 2;
						        			matrix.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + PointerTracking.LocationTracker.Location.X, 
						        			                                                                   tmpHeight / 2 + PointerTracking.LocationTracker.Location.Y));
						        		}
						        		else if (PageLayout.PageLayoutComponent.Rotation() == 270)
						        		{
						        			// The 270 degree pivot y reduces to width / 2 plus the
						        			// tracker Y. The same 20 by 30 glyph at (100, 50)
						        			// turns about (110, 60).
						        			matrix.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + PointerTracking.LocationTracker.Location.X, 
						        			                                                                   tmpHeight / 2 - (tmpHeight - tmpWidth) / 2 + PointerTracking.LocationTracker.Location.Y));
						        		}
						        		glyphPath.Transform(matrix);
					        		}
					        	}
		        			
				        		// A glyph whose path has empty bounds is not added anywhere, but
				        		// the pen and tracker still advance for it below.
				        		if (glyphPath.GetBounds() != RectangleF.Empty)
					        	{
				        			if (Config.ConfigLoader.GetLoaded())
				        			{
						        		if (rowPaths[rowCount - 1] == null)
						        		{
						        			rowPaths[rowCount - 1] = new GraphicsPath();
						        		}
					        			
						        		IEnumerable<PointF> points = default(IEnumerable<PointF>);
						        		bool added = false;
						        		bool recheck = true;
					        			
								    	// The wrap loop runs once, or again when the word
								    	// lookahead pushes the pen right. It ends either by
								    	// placing the glyph on a new or reset line (added = true)
								    	// or by falling through to the normal placement.
								    	while (recheck)
						        		{
								    		recheck = false;
								    		if ((point.X + glyphPath.GetBounds().Width) > Config.ConfigLoader.GetWidth())
								    		{
									    		// A new row starts at the hanging indent, one output
									    		// height minus the line spacing below the last one,
									    		// and the glyph is placed there translated in both X
									    		// and Y.
									    		if (rowCount < Config.ConfigLoader.GetRowCount())
									    		{
										        	point = new PointF(Config.ConfigLoader.GetHangingIndent(), 
										        	                  point.Y + (TextPathRendering.TextPathBuilder.GetOutputSize().Height - Config.ConfigLoader.GetLineSpacing()));
										        	points = glyphPath.PathPoints.Select(_pt => new PointF(_pt.X + point.X, _pt.Y + point.Y));
										        	rowCount++;
										        	
										        	if (rowPaths[rowCount - 1] == null)
									        		{
									        			rowPaths[rowCount - 1] = new GraphicsPath();
									        		}
										        	
										        	using (var rowPath = new GraphicsPath(points.ToArray(), glyphPath.PathTypes)) rowPaths[rowCount - 1].AddPath(rowPath, true);
									    		}
									    		else
									    		{
									    			// With every row used, the glyph goes back to the
									    			// hanging indent on the last row. Only X is offset
									    			// on this path.
									    			point = new PointF(Config.ConfigLoader.GetHangingIndent(), point.Y);
									        		points = glyphPath.PathPoints.Select(_pt => new PointF(_pt.X + point.X, _pt.Y));
									        		
									        		using (var rowPath = new GraphicsPath(points.ToArray(), glyphPath.PathTypes)) rowPaths[rowCount - 1].AddPath(rowPath, true);
									    		}
									    		added = true;
									    		break;
								    		}
								    	
									    	//如果下一个英文单词到行末就不能容纳，直接先换行
									    	PointF ptTmp = point;
									    	// The lookahead measures the rest of the current word,
									    	// up to the table separator character, starting from
									    	// the current pen. If it would cross the block width,
									    	// the pen is pushed past this glyph so the recheck
									    	// forces a wrap.
									    	for (int a = i + 1; a < drawStr.Length; a++)
									    	{
									    		string str_a = drawStr.Substring(a, 1);
									    		if (str_a == Resources2.StringTable.Get(6972)) break;
									    		
									    		SizeF textSize_tmp = TextPathRendering.TextPathBuilder.MeasureStringSize(str_a, new SizeF(cellSize.Width, cellSize.Height));
									    		
									    		if ((ptTmp.X + textSize_tmp.Width) > Config.ConfigLoader.GetWidth())
									    		{
									    			// Example: block width 200, pen at 150, glyph 12
									    			// wide, and a word that does not fit. The pen goes
									    			// to 172 and the recheck still fits (184); the
									    			// lookahead fails again, the pen goes to 194, and
									    			// 206 then triggers the wrap.
									    			point.X += (int)glyphPath.GetBounds().Width + 10;
									    			recheck = true;
									    			break;
									    		}
									    		else
									    		{
									    			ptTmp.X += textSize_tmp.Width;
									    		}
									    	}
								    	}
								    	
								    	if (!added)
								    	{
							        		points = glyphPath.PathPoints.Select(_pt => new PointF(_pt.X + point.X, _pt.Y + point.Y));
							        		
						        			using (var rowPath = new GraphicsPath(points.ToArray(), glyphPath.PathTypes)) rowPaths[rowCount - 1].AddPath(rowPath, true);
								    	}
				        			}
				        			else
				        			{
						        		// With a label location set, 90 and 270 degree glyphs are
						        		// moved left by half the output height. The scan-context
						        		// origin X is lowered to the leftmost point reached.
						        		if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty && 
						        		    (PageLayout.PageLayoutComponent.Rotation() == 90 || 
						        		     PageLayout.PageLayoutComponent.Rotation() == 270))
						        		{
					        				float wd = TextPathRendering.TextPathBuilder.GetOutputSize().Height * 0.5f;
					        				var points = glyphPath.PathPoints.Select(_pt => new PointF(_pt.X - wd, _pt.Y));
					        				using (var newPath = new GraphicsPath(points.ToArray(), glyphPath.PathTypes))
					        				{
					        					textPath.AddPath(newPath, true);
						        				if (TextScanning.ScanContext.GetOrigin().X > newPath.GetBounds().X)
						        					TextScanning.ScanContext.SetOrigin(new Point((int)newPath.GetBounds().X, TextScanning.ScanContext.GetOrigin().Y));
					        				}
						        		}
						        		else if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty && 
						        		    PageLayout.PageLayoutComponent.Rotation() == 180)
						        		{
						        			// At 180, the glyph is moved up by half the output
						        			// height instead, and the origin Y is lowered the same
						        			// way.
						        			var points = glyphPath.PathPoints.Select(_pt => new PointF(_pt.X, _pt.Y - TextPathRendering.TextPathBuilder.GetOutputSize().Height / 2));
						        			using (var newPath = new GraphicsPath(points.ToArray(), glyphPath.PathTypes))
					        				{
					        					textPath.AddPath(newPath, true);
						        				if (TextScanning.ScanContext.GetOrigin().Y > newPath.GetBounds().Y)
						        					TextScanning.ScanContext.SetOrigin(new Point(TextScanning.ScanContext.GetOrigin().X, (int)newPath.GetBounds().Y));
					        				}
						        		}
						        		else
						        		{
							        		textPath.AddPath(glyphPath, true);
						        		}
					        		}
					        	}
		        			}
		        			finally
		        			{
			        			// Each glyph path is released right after its points have been
			        			// copied into a row or the text path.
			        			if (glyphPath != null)
			        			{
			        				glyphPath.Dispose();
			        			}
		        			}
				        	
				        	// The pen X advances by the glyph's output width in every mode, so the
				        	// wrap checks use this sum.
				        	point.X += TextPathRendering.TextPathBuilder.GetOutputSize().Width;
				        	if (!Config.ConfigLoader.GetLoaded())
			        		{
				        		if (PageLayout.PageLayoutComponent.Rotation() == 0 || 
				        		   PageLayout.PageLayoutComponent.Rotation() == 180)
				        		{
				        			// Horizontal text (0 and 180) moves the tracker right by the
				        			// glyph width. The frame grows to cover the tracker X and the
				        			// glyph's bottom edge.
				        			PointerTracking.LocationTracker.MoveBy(TextPathRendering.TextPathBuilder.GetOutputSize().Width, 0f);
				        			//在图像最左侧，按ZPL的要求，应该左侧TOP
				        			if ((PointerTracking.LocationTracker.Location.Y + TextPathRendering.TextPathBuilder.GetOutputSize().Height) > TextScanning.ScanContext.GetFrameSize().Height)
				        			{
				        				TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, 
				        				                                              (int)Math.Ceiling((PointerTracking.LocationTracker.Location.Y + TextPathRendering.TextPathBuilder.GetOutputSize().Height))));
				        			}
				        			if (PointerTracking.LocationTracker.Location.X > TextScanning.ScanContext.GetFrameSize().Width)
				        			{
				        				TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling((PointerTracking.LocationTracker.Location.X)), 
				        				                                              TextScanning.ScanContext.GetFrameSize().Height));
				        			}
				        		}
				        		else
				        		{
				        			// Vertical text (90 and 270) moves the tracker down by the
				        			// glyph width, and the frame grows to cover the new Y and the
				        			// glyph height to the right.
				        			PointerTracking.LocationTracker.MoveBy(0f, TextPathRendering.TextPathBuilder.GetOutputSize().Width);
				        			//在图像最左侧，按ZPL的要求，应该左侧TOP
				        			if (PointerTracking.LocationTracker.Location.Y > TextScanning.ScanContext.GetFrameSize().Height)
				        			{
				        				TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, 
				        				                                              (int)Math.Ceiling(PointerTracking.LocationTracker.Location.Y + TextPathRendering.TextPathBuilder.GetOutputSize().Width)));
				        			}
				        			if ((PointerTracking.LocationTracker.Location.X + TextPathRendering.TextPathBuilder.GetOutputSize().Height) > TextScanning.ScanContext.GetFrameSize().Width)
				        			{
				        				TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling((PointerTracking.LocationTracker.Location.X + TextPathRendering.TextPathBuilder.GetOutputSize().Height)), 
				        				                                              TextScanning.ScanContext.GetFrameSize().Height));
				        			}
				        		}
			        		}
		        		}
					}
					finally
					{
						// The font is released once all glyphs are built. Later steps use only the
						// stored paths and the builder's last sizes.
						if (font != null)
						{
							font.Dispose();
						}
					}
		        	
		        	if (!Config.ConfigLoader.GetLoaded())//多行不需要反转字符
		        	{
						if (graphics != null)
						{
				        	//自动定位
				        	if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty && 
				        	    (PageLayout.PageLayoutComponent.Rotation() == 180 || 
				        	     PageLayout.PageLayoutComponent.Rotation() == 270))
				        	{
			        			if (PageLayout.PageLayoutComponent.Rotation() == 180)
			        			{
					        		// Only the copy being drawn is shifted, by 1.12 times the text
					        		// width (180) or height (270). textPath itself keeps its
					        		// points for the clip fill and the scan context below.
					        		float wd = textPath.GetBounds().Width;
					        		wd *= 1.12f;
					        		var points = textPath.PathPoints.Select(_pt => new PointF(_pt.X - wd, _pt.Y));
					        		using (var newPath = new GraphicsPath(points.ToArray(), textPath.PathTypes))
		        					{
					        			graphics.FillPath(Brushes.Black, newPath);
		        					}
			        			}
			        			else
			        			{
			        				float ht = textPath.GetBounds().Height;
					        		ht *= 1.12f;
					        		var points = textPath.PathPoints.Select(_pt => new PointF(_pt.X, _pt.Y - ht));
					        		using (var newPath = new GraphicsPath(points.ToArray(), textPath.PathTypes))
		        					{
					        			graphics.FillPath(Brushes.Black, newPath);
		        					}
			        			}
				        	}
				        	else
				        	{
				        		graphics.FillPath(Brushes.Black, textPath);
				        	}
						}
		        	}
		        	else
		        	{
		        		float offsetX = 0f;
		        		IEnumerable<PointF> points = null;
		        		// The alignment string selects centred, right or left placement. Each
		        		// non-null row is shifted by its own offset plus the tracker location and
		        		// merged into textPath.
		        		if (Config.ConfigLoader.GetAlignment() == Resources2.StringTable.Get(6940))
		        		{
		        			foreach (var row in rowPaths)
		        			{
		        				if (row == null) continue;
						    	// Centring is clamped at 0 so a row wider than the block starts at
						    	// the left edge. With a block width of 200 and a row of 120, the
						    	// offset is 40.
						    	offsetX = Math.Max(0f, Config.ConfigLoader.GetWidth() / 2f - row.GetBounds().Width / 2f);
					    		points = row.PathPoints.Select(_pt => new PointF(_pt.X + offsetX + PointerTracking.LocationTracker.Location.X, 
						        	                                                _pt.Y + PointerTracking.LocationTracker.Location.Y));
					    		using (var rowPath = new GraphicsPath(points.ToArray(), row.PathTypes)) textPath.AddPath(rowPath, true);
		        			}
		        		}
		        		else if (Config.ConfigLoader.GetAlignment() == Resources2.StringTable.Get(8918))
		        		{
		        			foreach (var row in rowPaths)
		        			{
		        				if (row == null) continue;
						    	// Right alignment puts the row end at the block width, again never left
						    	// of 0.
						    	offsetX = Math.Max(0f, Config.ConfigLoader.GetWidth() - row.GetBounds().Width);
						    	points = row.PathPoints.Select(_pt => new PointF(_pt.X + offsetX + PointerTracking.LocationTracker.Location.X, 
						        	                                                _pt.Y + PointerTracking.LocationTracker.Location.Y));
					    		using (var rowPath = new GraphicsPath(points.ToArray(), row.PathTypes)) textPath.AddPath(rowPath, true);
		        			}
		        		}
		        		else
		        		{
		        			foreach (var row in rowPaths)
		        			{
		        				if (row != null)
		        				{
					    			points = row.PathPoints.Select(_pt => new PointF(_pt.X + PointerTracking.LocationTracker.Location.X, 
						        	                                                _pt.Y + PointerTracking.LocationTracker.Location.Y));
					    			using (var rowPath = new GraphicsPath(points.ToArray(), row.PathTypes)) textPath.AddPath(rowPath, true);
		        				}
		        			}
		        		}
		        		
		        		// The rotation pivots follow the per-glyph formulas, using the block width
		        		// and row count times cell height in place of one glyph's size. The last
		        		// builder sizes come from the final character.
		        		if (PageLayout.PageLayoutComponent.Rotation() != 0)
			        	{
			        		using (Matrix matrix = new Matrix())
			        		{
					        	float tmpWidth = Config.ConfigLoader.GetWidth();
					        	// Multi-line text is rotated as one block, the block width wide and one
					        	// cell height per row tall, using the same pivot rules as single
					        	// glyphs.
					        	float tmpHeight = cellSize.Height * Config.ConfigLoader.GetRowCount();
					        	if (PageLayout.PageLayoutComponent.Rotation() == 90)
					        	{
					        		matrix.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2+ (tmpHeight - tmpWidth) / 2 + PointerTracking.LocationTracker.Location.X, 
					        		                                                                   tmpHeight / 2 + PointerTracking.LocationTracker.Location.Y));
					        	}
					        	else if (PageLayout.PageLayoutComponent.Rotation() == 180)
					        	{
					        		tmpHeight -= TextPathRendering.TextPathBuilder.GetMeasuredSize().Height * 2;
					        		matrix.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + PointerTracking.LocationTracker.Location.X, 
					        		                                                                   tmpHeight / 2+ PointerTracking.LocationTracker.Location.Y));
					        	}
					        	else if (PageLayout.PageLayoutComponent.Rotation() == 270)
					        	{
					        		matrix.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + PointerTracking.LocationTracker.Location.X, 
					        		                                                                   tmpHeight / 2 - (tmpHeight - tmpWidth) / 2 + PointerTracking.LocationTracker.Location.Y));
					        	}
					        	textPath.Transform(matrix);
			        		}
			        	}
		        		if (graphics != null)
			        	{
		        			// In multi-line mode, textPath itself is filled, so the later clip
		        			// fill and scan-context path see the aligned and rotated block.
		        			graphics.FillPath(Brushes.Black, textPath);
			        	}
			        		
		        		
		        		//自动定位
			        	if (PageLayout.PageLayoutComponent.Rotation() == 0 || 
			        	   PageLayout.PageLayoutComponent.Rotation() == 180)
	        			{
					    	// Multi-line text always advances by the full block width, whatever the real
					    	// text width is.
					    	PointerTracking.LocationTracker.MoveBy(Config.ConfigLoader.GetWidth(), 0f);
					    	//在图像最左侧，按ZPL的要求，应该左侧TOP
					    	if ((PointerTracking.LocationTracker.Location.Y + textPath.GetBounds().Height) > TextScanning.ScanContext.GetFrameSize().Height)
					    	{
					    		TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, 
					    		                                              (int)Math.Ceiling((PointerTracking.LocationTracker.Location.Y + (int)textPath.GetBounds().Height))));
					    	}
					    	if (PointerTracking.LocationTracker.Location.X > TextScanning.ScanContext.GetFrameSize().Width)
					    	{
					    		TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling((PointerTracking.LocationTracker.Location.X)), 
					    		                                              TextScanning.ScanContext.GetFrameSize().Height));
					    	}
				    	}
			        	else
		        		{
					    	// Vertical multi-line text moves the tracker down by the block width.
					    	// The frame grows using the text path's bounds.
					    	PointerTracking.LocationTracker.MoveBy(0f, Config.ConfigLoader.GetWidth());
					    	//在图像最左侧，按ZPL的要求，应该左侧TOP
					    	if (PointerTracking.LocationTracker.Location.Y > TextScanning.ScanContext.GetFrameSize().Height)
					    	{
					    		TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, 
					    		                                              (int)Math.Ceiling((PointerTracking.LocationTracker.Location.Y + (int)textPath.GetBounds().Width))));
					    	}
					    	if ((PointerTracking.LocationTracker.Location.X + (int)textPath.GetBounds().Height) > TextScanning.ScanContext.GetFrameSize().Width)
					    	{
					    		TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling((PointerTracking.LocationTracker.Location.X + textPath.GetBounds().Height)), 
					    		                                              TextScanning.ScanContext.GetFrameSize().Height));
					    	}
		        		}
		        	}
					
		        	//路径添加水印层
		        	if (global::RenderState.ShouldRender() && !(TextScanning.ScanContext.GetClipRegion() == null) && 
		        	   !(graphics == null))
		        	{
						// Where the text overlaps the scan context's clip region, that overlap is
						// filled white over the black glyphs. A clone is used so the shared region
						// is not narrowed by Intersect.
						Region region = TextScanning.ScanContext.GetClipRegion().Clone();
						region.Intersect(textPath);
						graphics.FillRegion(Brushes.White, region);
						region.Dispose();
		        	}
					
		        	if (graphics != null)
					{
						// The final path is handed to the scan context only when a Graphics was
						// given and rendering is not disabled.
						if (!global::RenderState.IsDisabled())
						{
				        	//让引擎知道当前生成的最大预览图
							TextScanning.ScanContext.AddPath(textPath);
						}
					}
					
		        	///释放资源
				} finally {
					if (textPath != null)
					{
						textPath.Dispose();
					}
				}
				// Row paths are released after textPath, and each slot is set to null.
				for (int i = 0 ; i < rowPaths.Length ; i++)
				{
					if (rowPaths[i] != null)
				    {
				    	rowPaths[i].Dispose();
				    	rowPaths[i] = null;
				    }
				}
			}
			catch (Exception e)
			{
				throw e;
			}
		}
	}
}
