using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace TextPathRenderer 
{
	/// <summary>
	/// Renders one text field as filled outline paths, either as a single line drawn glyph by glyph
	/// or wrapped over several rows, then moves the print pointer and grows the frame to fit.
	/// </summary>
	internal class RotatedTextRenderer : BaseLibrary.ProcessorBase
	{
		/// <summary>
		/// A null argument still builds paths and moves the pointer and frame, but nothing is
		/// filled or registered.
		/// </summary>
		public void Processing(object c)
		{
			try 
			{
				Graphics mGraphics = null;
				if (c != null)
				{
					mGraphics = (Graphics)c;
				}
				
				//手动指定的ZPL文本
				string primaryZpl = string.Empty;
				// The page layout name takes priority. An empty name counts as missing, and the
				// scaler name is used instead.
				if (PageLayout.PageLayoutComponent.PageSizeName() != null &&
				   PageLayout.PageLayoutComponent.PageSizeName().Length > 0)
				{
					primaryZpl = PageLayout.PageLayoutComponent.PageSizeName();
				}
				else if (Scaling.SizeScaler.GetCurrentCode() != null)
				{
					primaryZpl = Scaling.SizeScaler.GetCurrentCode();
				}
				
				//转换的尺寸
				bool updatedErrorCorrection = true;
				SizeF image_size = PageLayout.PageLayoutComponent.PageSize();
				updatedErrorCorrection = PageLayout.PageLayoutComponent.HasVerticalValue();
				// An empty page size falls back to the scaler size and its flag.
				if (image_size == Size.Empty)
				{
					image_size = Scaling.SizeScaler.GetOutputSize();
					updatedErrorCorrection = Scaling.SizeScaler.GetHasFullSpec();
				}
				
				//转换
				string drawStr = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.Get(26158));
				// Empty text draws nothing and leaves the pointer and frame unchanged.
				if (drawStr.Length <= 0) return;
				
				// Each escape is the indicator plus two hex digits. Adjacent escapes are gathered
				// into one byte buffer so a multi-byte character decodes as a whole. For example,
				// two escapes in a row give two bytes and then one character.
				if (App.Jobs.Status.ViewState.IsReady() && drawStr.IndexOf(App.Jobs.Status.ViewState.GetStatus()) >= 0)
				{
					int i = 0;
					byte[] buffTxt = new byte[]{};
		        	string orgStr = string.Empty;
					while(drawStr.IndexOf(App.Jobs.Status.ViewState.GetStatus(), i) >= 0)
					{
			        	try
			        	{
			        		i = drawStr.IndexOf(App.Jobs.Status.ViewState.GetStatus(), i);
				        	orgStr += drawStr.Substring(i, 3);
				        	string ch_hex = drawStr.Substring(i + 1, 2);
				        	Array.Resize(ref buffTxt, buffTxt.Length + 1);
				        	buffTxt[buffTxt.Length - 1] = Convert.ToByte((Convert.ToInt32(ch_hex, 16)));
				        	// The run ends at the end of the text or when the next character is
				        	// not another indicator. Only then are the gathered bytes decoded.
				        	if (drawStr.Length <= i + 3 || 
				        	   drawStr.Substring(i + 3, 1) != App.Jobs.Status.ViewState.GetStatus())
				        	{
					        	string newCh = string.Empty;
					        	newCh = Encodings.DefaultEncodingHolder.DefaultEncoding().GetString(buffTxt);
					        	// After the replacement the decoded text sits where the run began,
					        	// three characters per escape before this last one, so skipping
					        	// its length from there resumes just after it.
					        	i += 3 - orgStr.Length + newCh.Length;
					        	drawStr = drawStr.Replace(orgStr, newCh);
					        	orgStr = string.Empty;
					        	Array.Resize(ref buffTxt, 0);
				        	}else{
				        		i += 3;
				        	}
			        	}catch(Exception ex)
			        	{
			        		// A malformed escape, such as a short tail or bad hex, stops decoding.
			        		// The rest of the text is kept as written.
			        		Console.WriteLine(ex.Message);
			        		break;
			        	}
		        	}
				}
				
				drawStr = drawStr.Replace(Resources2.StringTable.Get(15084), "")
					.Replace(Resources2.StringTable.Get(15078), "");
				if (PageLayout.PageLayoutComponent.Rotation() == 270 || 
				    PageLayout.PageLayoutComponent.Rotation() == 180)
				{
					if (!Config.ConfigLoader.GetLoaded())//多行不需要反转字符
					{
						// Each glyph is rotated in place on its own and laid out along the
						// advancing pointer. At 180 and 270 the characters are reversed so the
						// string still reads correctly once turned.
						drawStr = string.Join(string.Empty, drawStr.ToCharArray().Reverse());
					}
				}
				
				//将打印到多行
				int rowCount = 1;
				PointF point = PointF.Empty;
				// There is one path per row. rowCount is only increased while it is below the row
				// count, so rowCount - 1 always stays inside the array.
				GraphicsPath[] gPathArr = new GraphicsPath[Config.ConfigLoader.GetCount()];
				GraphicsPath gPath = new GraphicsPath();
				try 
				{
					// The font becomes the builder default for every glyph and is disposed once
					// all glyphs are built.
					Font z = FontMetrics.FontCache.CreateFont(FontMetrics.FontCache.ResolveEntry(primaryZpl), image_size.Height);
					TextPathRendering.TextPathBuilder.SetDefaultFont(z);
					try
					{
		        		for (int i = 0; i < drawStr.Length; i++)
		        		{
		        			// One path per character lets each glyph be rotated, wrapped and
		        			// placed on its own.
		        			GraphicsPath gPathTmp = TextPathRendering.TextPathBuilder.CreateTextPath(drawStr.Substring(i, 1), new SizeF(image_size.Width, image_size.Height), updatedErrorCorrection);
		        			try 
		        			{
			        			if (PageLayout.PageLayoutComponent.Rotation() != 0 && 
			        			   !Config.ConfigLoader.GetLoaded())//多行不需要旋转
					        	{
					        		using (Matrix m2 = new Matrix())
					        		{
						        		float tmpWidth = TextPathRendering.TextPathBuilder.GetOutputSize().Width;
						        		float tmpHeight = TextPathRendering.TextPathBuilder.GetOutputSize().Height;
						        		if (PageLayout.PageLayoutComponent.Rotation() == 90)
						        		{
						        			// The rotation centre is shifted by half the height
						        			// and width difference so the turned glyph box starts
						        			// at the pointer. For example, with width 20 and
						        			// height 30 the centre is (15 + X, 15 + Y).
						        			m2.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + (tmpHeight - tmpWidth) / 2 + PointerTracking.LocationTracker.Location.X, 
						        			                                                                   tmpHeight / 2 + PointerTracking.LocationTracker.Location.Y));
						        		}
						        		else if (PageLayout.PageLayoutComponent.Rotation() == 180)
						        		{
						        			// At 180 the pivot height is reduced by twice the
						        			// measured height, which lifts the turned glyph back
						        			// onto the line.
						        			tmpHeight -= TextPathRendering.TextPathBuilder.GetMeasuredSize().Height * 2;
						        			m2.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + PointerTracking.LocationTracker.Location.X, 
						        			                                                                   tmpHeight / 2 + PointerTracking.LocationTracker.Location.Y));
						        		}
						        		else if (PageLayout.PageLayoutComponent.Rotation() == 270)
						        		{
						        			m2.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + PointerTracking.LocationTracker.Location.X, 
						        			                                                                   tmpHeight / 2 - (tmpHeight - tmpWidth) / 2 + PointerTracking.LocationTracker.Location.Y));
						        		}
						        		gPathTmp.Transform(m2);
					        		}
					        	}
		        			
				        		// Glyphs with empty bounds, such as spaces, add no outline, but
				        		// the pointer still advances below.
				        		if (gPathTmp.GetBounds() != RectangleF.Empty)
					        	{
				        			if (Config.ConfigLoader.GetLoaded())
				        			{
						        		if (gPathArr[rowCount - 1] == null)
						        		{
						        			gPathArr[rowCount - 1] = new GraphicsPath();
						        		}
					        			
						        		IEnumerable<PointF> newPF = default(IEnumerable<PointF>);
						        		bool added = false;
						        		bool recheck = true;
					        			
								    	// When a glyph would cross the row width, it opens a new
								    	// row if one is left. On the last row the glyph restarts
								    	// at the offset on the same row instead.
								    	while (recheck)
						        		{
								    		recheck = false;
								    		if ((point.X + gPathTmp.GetBounds().Width) > Config.ConfigLoader.GetScale())
								    		{
									    		if (rowCount < Config.ConfigLoader.GetCount())
									    		{
										        	point = new PointF(Config.ConfigLoader.GetOffset(), 
										        	                  point.Y + (TextPathRendering.TextPathBuilder.GetOutputSize().Height - Config.ConfigLoader.GetMargin()));
										        	newPF = gPathTmp.PathPoints.Select(_pt => new PointF(_pt.X + point.X, _pt.Y + point.Y));
										        	rowCount++;
										        	
										        	if (gPathArr[rowCount - 1] == null)
									        		{
									        			gPathArr[rowCount - 1] = new GraphicsPath();
									        		}
										        	
										        	using (var rowPath = new GraphicsPath(newPF.ToArray(), gPathTmp.PathTypes)) gPathArr[rowCount - 1].AddPath(rowPath, true);
									    		}
									    		else
									    		{
									    			point = new PointF(Config.ConfigLoader.GetOffset(), point.Y);
									        		newPF = gPathTmp.PathPoints.Select(_pt => new PointF(_pt.X + point.X, _pt.Y));
									        		
									        		using (var rowPath = new GraphicsPath(newPF.ToArray(), gPathTmp.PathTypes)) gPathArr[rowCount - 1].AddPath(rowPath, true);
									    		}
									    		added = true;
									    		break;
								    		}
								    	
									    	//如果下一个英文单词到行末就不能容纳，直接先换行
									    	PointF ptTmp = point;
									    	// Looks ahead to the next word separator. If that word
									    	// would cross the row end, point.X is pushed past the
									    	// limit and the check runs again, which forces a wrap
									    	// before the word starts.
									    	for (int a = i + 1; a < drawStr.Length; a++)
									    	{
									    		string str_a = drawStr.Substring(a, 1);
									    		if (str_a == Resources2.StringTable.Get(6972)) break;
									    		
									    		SizeF textSize_tmp = TextPathRendering.TextPathBuilder.MeasureStringSize(str_a, new SizeF(image_size.Width, image_size.Height));
									    		
									    		if ((ptTmp.X + textSize_tmp.Width) > Config.ConfigLoader.GetScale())
									    		{
									    			// Glyph width plus 10 is only meant to go over the
									    			// limit, so the next pass takes the overflow branch.
									    			point.X += (int)gPathTmp.GetBounds().Width + 10;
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
							        		newPF = gPathTmp.PathPoints.Select(_pt => new PointF(_pt.X + point.X, _pt.Y + point.Y));
							        		
						        			using (var rowPath = new GraphicsPath(newPF.ToArray(), gPathTmp.PathTypes)) gPathArr[rowCount - 1].AddPath(rowPath, true);
								    	}
				        			}
				        			else
				        			{
						        		// For 90 and 270 with a label location set, the glyph is
						        		// moved left by half its output height. The frame origin
						        		// then follows any glyph that now starts further left.
						        		if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty && 
						        		    (PageLayout.PageLayoutComponent.Rotation() == 90 || 
						        		     PageLayout.PageLayoutComponent.Rotation() == 270))
						        		{
					        				float wd = TextPathRendering.TextPathBuilder.GetOutputSize().Height * 0.5f;
					        				var newPF = gPathTmp.PathPoints.Select(_pt => new PointF(_pt.X - wd, _pt.Y));
					        				using (var newPath = new GraphicsPath(newPF.ToArray(), gPathTmp.PathTypes))
					        				{
					        					gPath.AddPath(newPath, true);
						        				if (TextScanning.ScanContext.GetOrigin().X > newPath.GetBounds().X)
						        					TextScanning.ScanContext.SetOrigin(new Point((int)newPath.GetBounds().X, TextScanning.ScanContext.GetOrigin().Y));
					        				}
						        		}
						        		else if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty && 
						        		    PageLayout.PageLayoutComponent.Rotation() == 180)
						        		{
						        			var newPF = gPathTmp.PathPoints.Select(_pt => new PointF(_pt.X, _pt.Y - TextPathRendering.TextPathBuilder.GetOutputSize().Height / 2));
						        			using (var newPath = new GraphicsPath(newPF.ToArray(), gPathTmp.PathTypes))
					        				{
					        					gPath.AddPath(newPath, true);
						        				if (TextScanning.ScanContext.GetOrigin().Y > newPath.GetBounds().Y)
						        					TextScanning.ScanContext.SetOrigin(new Point(TextScanning.ScanContext.GetOrigin().X, (int)newPath.GetBounds().Y));
					        				}
						        		}
						        		else
						        		{
							        		gPath.AddPath(gPathTmp, true);
						        		}
					        		}
					        	}
		        			}
		        			finally
		        			{
			        			if (gPathTmp != null)
			        			{
			        				gPathTmp.Dispose();
			        			}
		        			}
				        	
				        	// Advances after every character, including empty ones, so spacing is
				        	// kept.
				        	point.X += TextPathRendering.TextPathBuilder.GetOutputSize().Width;
				        	if (!Config.ConfigLoader.GetLoaded())
			        		{
				        		if (PageLayout.PageLayoutComponent.Rotation() == 0 || 
				        		   PageLayout.PageLayoutComponent.Rotation() == 180)
				        		{
				        			// The frame only grows and is never shrunk. Vertical text
				        			// advances on Y, and its width adds to the frame height.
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
						if (z != null)
						{
							z.Dispose();
						}
					}
		        	
		        	if (!Config.ConfigLoader.GetLoaded())//多行不需要反转字符
		        	{
						if (mGraphics != null)
						{
				        	//自动定位
				        	if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty && 
				        	    (PageLayout.PageLayoutComponent.Rotation() == 180 || 
				        	     PageLayout.PageLayoutComponent.Rotation() == 270))
				        	{
			        			if (PageLayout.PageLayoutComponent.Rotation() == 180)
			        			{
					        		// The block is shifted left by 112% of its own width. A width
					        		// of 100 gives a shift of 112.
					        		float wd = gPath.GetBounds().Width;
					        		wd *= 1.12f;
					        		var newPF = gPath.PathPoints.Select(_pt => new PointF(_pt.X - wd, _pt.Y));
					        		using (var newPath = new GraphicsPath(newPF.ToArray(), gPath.PathTypes))
		        					{
					        			mGraphics.FillPath(Brushes.Black, newPath);
		        					}
			        			}
			        			else
			        			{
			        				// At 270 the same 112% shift is applied upward, using the
			        				// height.
			        				float ht = gPath.GetBounds().Height;
					        		ht *= 1.12f;
					        		var newPF = gPath.PathPoints.Select(_pt => new PointF(_pt.X, _pt.Y - ht));
					        		using (var newPath = new GraphicsPath(newPF.ToArray(), gPath.PathTypes))
		        					{
					        			mGraphics.FillPath(Brushes.Black, newPath);
		        					}
			        			}
				        	}
				        	else
				        	{
				        		mGraphics.FillPath(Brushes.Black, gPath);
				        	}
						}
		        	}
		        	else
		        	{
		        		Func<PointF, PointF> func2 = null;
		        		float offX = 0f;
		        		IEnumerable<PointF> newPF = null;
		        		if (Config.ConfigLoader.GetCaption() == Resources2.StringTable.Get(6940))
		        		{
		        			foreach (var gPathTmp in gPathArr)
		        			{
		        				if (gPathTmp == null) continue;
						    	// Centring is clamped at 0 so a row wider than the scale starts at
						    	// the left edge. With a scale of 200 and a width of 120, the
						    	// offset is 40.
						    	offX = Math.Max(0f, Config.ConfigLoader.GetScale() / 2f - gPathTmp.GetBounds().Width / 2f);
					    		newPF = gPathTmp.PathPoints.Select(_pt => new PointF(_pt.X + offX + PointerTracking.LocationTracker.Location.X, 
						        	                                                _pt.Y + PointerTracking.LocationTracker.Location.Y));
					    		using (var rowPath = new GraphicsPath(newPF.ToArray(), gPathTmp.PathTypes)) gPath.AddPath(rowPath, true);
		        			}
		        		}
		        		else if (Config.ConfigLoader.GetCaption() == Resources2.StringTable.Get(8918))
		        		{
		        			foreach (var gPathTmp in gPathArr)
		        			{
		        				if (gPathTmp == null) continue;
						    	// Right alignment puts the row end at the scale, again never left
						    	// of 0.
						    	offX = Math.Max(0f, Config.ConfigLoader.GetScale() - gPathTmp.GetBounds().Width);
						    	func2 = _pt => new PointF(_pt.X + offX + PointerTracking.LocationTracker.Location.X, 
						        	                                                _pt.Y + PointerTracking.LocationTracker.Location.Y);
					    		newPF = gPathTmp.PathPoints.Select(func2);
					    		using (var rowPath = new GraphicsPath(newPF.ToArray(), gPathTmp.PathTypes)) gPath.AddPath(rowPath, true);
		        			}
		        		}
		        		else
		        		{
		        			foreach (var gPathTmp in gPathArr)
		        			{
		        				if (gPathTmp != null)
		        				{
					    			newPF = gPathTmp.PathPoints.Select(_pt => new PointF(_pt.X + PointerTracking.LocationTracker.Location.X, 
						        	                                                _pt.Y + PointerTracking.LocationTracker.Location.Y));
					    			using (var rowPath = new GraphicsPath(newPF.ToArray(), gPathTmp.PathTypes)) gPath.AddPath(rowPath, true);
		        				}
		        			}
		        		}
		        		
		        		if (PageLayout.PageLayoutComponent.Rotation() != 0)
			        	{
			        		using (Matrix m2 = new Matrix())
			        		{
					        	float tmpWidth = Config.ConfigLoader.GetScale();
					        	// Multi-line text is rotated as one block, the scale wide and one
					        	// image height per row tall, using the same pivot rules as single
					        	// glyphs.
					        	float tmpHeight = image_size.Height * Config.ConfigLoader.GetCount();
					        	if (PageLayout.PageLayoutComponent.Rotation() == 90)
					        	{
					        		m2.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2+ (tmpHeight - tmpWidth) / 2 + PointerTracking.LocationTracker.Location.X, 
					        		                                                                   tmpHeight / 2 + PointerTracking.LocationTracker.Location.Y));
					        	}
					        	else if (PageLayout.PageLayoutComponent.Rotation() == 180)
					        	{
					        		tmpHeight -= TextPathRendering.TextPathBuilder.GetMeasuredSize().Height * 2;
					        		m2.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + PointerTracking.LocationTracker.Location.X, 
					        		                                                                   tmpHeight / 2+ PointerTracking.LocationTracker.Location.Y));
					        	}
					        	else if (PageLayout.PageLayoutComponent.Rotation() == 270)
					        	{
					        		m2.RotateAt(PageLayout.PageLayoutComponent.Rotation(), new PointF(tmpWidth / 2 + PointerTracking.LocationTracker.Location.X, 
					        		                                                                   tmpHeight / 2 - (tmpHeight - tmpWidth) / 2 + PointerTracking.LocationTracker.Location.Y));
					        	}
					        	gPath.Transform(m2);
			        		}
			        	}
		        		if (mGraphics != null)
			        	{
		        			mGraphics.FillPath(Brushes.Black, gPath);
			        	}
			        		
		        		
		        		//自动定位
			        	if (PageLayout.PageLayoutComponent.Rotation() == 0 || 
			        	   PageLayout.PageLayoutComponent.Rotation() == 180)
	        			{
					    	// Multi-line text always advances by the full scale, whatever the real
					    	// text width is.
					    	PointerTracking.LocationTracker.MoveBy(Config.ConfigLoader.GetScale(), 0f);
					    	//在图像最左侧，按ZPL的要求，应该左侧TOP
					    	if ((PointerTracking.LocationTracker.Location.Y + gPath.GetBounds().Height) > TextScanning.ScanContext.GetFrameSize().Height)
					    	{
					    		TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, 
					    		                                              (int)Math.Ceiling((PointerTracking.LocationTracker.Location.Y + (int)gPath.GetBounds().Height))));
					    	}
					    	if (PointerTracking.LocationTracker.Location.X > TextScanning.ScanContext.GetFrameSize().Width)
					    	{
					    		TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling((PointerTracking.LocationTracker.Location.X)), 
					    		                                              TextScanning.ScanContext.GetFrameSize().Height));
					    	}
				    	}
			        	else
		        		{
					    	PointerTracking.LocationTracker.MoveBy(0f, Config.ConfigLoader.GetScale());
					    	//在图像最左侧，按ZPL的要求，应该左侧TOP
					    	if (PointerTracking.LocationTracker.Location.Y > TextScanning.ScanContext.GetFrameSize().Height)
					    	{
					    		TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, 
					    		                                              (int)Math.Ceiling((PointerTracking.LocationTracker.Location.Y + (int)gPath.GetBounds().Width))));
					    	}
					    	if ((PointerTracking.LocationTracker.Location.X + (int)gPath.GetBounds().Height) > TextScanning.ScanContext.GetFrameSize().Width)
					    	{
					    		TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling((PointerTracking.LocationTracker.Location.X + gPath.GetBounds().Height)), 
					    		                                              TextScanning.ScanContext.GetFrameSize().Height));
					    	}
		        		}
		        	}
					
		        	//路径添加水印层
		        	if (global::RenderState.ShouldRender() && !(TextScanning.ScanContext.GetClipRegion() == null) && 
		        	   !(mGraphics == null))
		        	{
						// The shared clip region is cloned so the intersection does not change it.
						// The overlap is filled white over the text.
						Region region = TextScanning.ScanContext.GetClipRegion().Clone();
						region.Intersect(gPath);
						mGraphics.FillRegion(Brushes.White, region);
						region.Dispose();
		        	}
					
		        	if (mGraphics != null)
					{
						if (!global::RenderState.IsDisabled())
						{
				        	//让引擎知道当前生成的最大预览图
							TextScanning.ScanContext.AddPath(gPath);
						}
					}
					
		        	///释放资源
				} finally {
					if (gPath != null)
					{
						gPath.Dispose();
					}
				}
				// The row paths are merged into the main path by copy, so they are released here.
				// Only rows that were used exist.
				for (int i = 0 ; i < gPathArr.Length ; i++)
				{
					if (gPathArr[i] != null)
				    {
				    	gPathArr[i].Dispose();
				    	gPathArr[i] = null;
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
