/*
 * Represents one node of a tag-length-value tree with one-byte tags, in the style of ASN.1 BER,
 * holding a tag byte, raw content bytes and an ordered list of child nodes. Parsing starts in the
 * byte-array constructor, which reads the outer header and content and, for constructed tags,
 * hands off to ParseChildren. ParseChildren walks the content with ReadTagLengthValue and recurses
 * into constructed children. Encoding runs the other way: Encode serialises each child through its
 * own Encode and joins the results, or falls back to the stored content, then prefixes the tag and
 * length. MatchesEncoding and SaveToFile always encode, while Content, and so ToString, encode
 * only when no content is stored yet.
 */
namespace Asn1Encoding
{
	internal partial class Asn1Element
	{
		/// <summary>
		/// Identifier byte, written first in the encoding; bit 0x20 marks a constructed node whose
		/// content is itself a run of nodes.
		/// </summary>
		private byte tag;

		/// <summary>
		/// Raw value bytes. This stays null for a node built without content until Encode runs,
		/// which then stores the joined child encodings here; Encode uses the children instead of
		/// this field whenever any exist.
		/// </summary>
		private byte[] content;

		/// <summary>
		/// Child nodes in insertion order, which is also their order in the encoding. The list is
		/// created on the first AddChild, so null means no children.
		/// </summary>
		private System.Collections.ArrayList children;

		/// <summary>
		/// Tag zero and no content, so Encode yields the two bytes 00 00.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Asn1Element() : this((byte)0, null)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Asn1Element(byte tag) : this(tag, null)
		{
		}

		/// <summary>
		/// The array is kept as given rather than copied, so later changes the caller makes to it
		/// show up in this node's encoding.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Asn1Element(byte tag, byte[] content)
		{

			this.tag = tag;

			this.content = content;
		}

		/// <summary>
		/// Parses one node from the start of data. An array shorter than two bytes fails with
		/// IndexOutOfRangeException when the header is read, and any bytes after this node's
		/// content are ignored.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Asn1Element(byte[] data)
		{
			int lengthOfLength = 0;
			int length;


			tag = data[0];
			length = data[1];

			// A length byte above 0x80 is long form: its low bits count the big-endian length
			// bytes that follow. Example: 30 82 01 00 gives lengthOfLength 2, then length 0*256+1
			// = 1 and 1*256+0 = 256.
			if (length > 128)
			{
				lengthOfLength = length - 128;
				length = 0;
				for (int i = 0; i < lengthOfLength; i++)
				{
					// This is checked before each multiply, so length never grows much past
					// data.Length and the int cannot overflow on a long length field; a value that
					// large could not fit in data anyway.
					if (length > data.Length / 256)
						throw new System.ArgumentException();
					length *= 256;
					length += data[i + 2];
				}
			}
			else if (length == 128)
			{
				// A lone 0x80 is the indefinite-length form, which carries no length to read, so
				// it is rejected.
				throw new System.NotSupportedException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(26090));
			}

			// The content must fit in the bytes after the header; a declared length past the end
			// of data throws ArgumentException.
			if (length > data.Length - 2 - lengthOfLength)
				throw new System.ArgumentException();

			content = new byte[length];
			CopyBytes(data, 2 + lengthOfLength, content, 0, length);

			// Bit 0x20 marks a constructed node. Its content is parsed again as child nodes,
			// from the same offset the content was copied from to the end of the content.
			if ((tag & 32) == 32)
			{
				int offset = 2 + lengthOfLength;
				ParseChildren(data, ref offset, offset + length);
			}
		}

		public int ChildCount
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (children == null)
					return 0;
				return ListCount(children);
			}
		}

		public byte Tag
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return tag;
			}
		}

		public int ContentLength
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (content != null)
					return content.Length;
				return 0;
			}
		}

		public byte[] Content
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// With no stored content, Encode builds it from the children; when there are none,
				// the field stays null.
				if (content == null)
				{
					EncodeNode(this);
				}
				// A copy is returned so callers cannot change the stored bytes; with nothing to
				// encode, the content is empty.
				return content == null ? new byte[0] : (byte[])CloneArray(content);
			}
			// Stores a copy; assigning null is ignored and leaves the current content in place.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				if (value != null)
				{
					content = (byte[])CloneArray(value);
				}
			}
		}

		/// <summary>
		/// Returns true only when the lengths match and every byte matches position by position, so
		/// two empty arrays compare equal.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool BytesEqual(byte[] first, byte[] second)
		{
			bool equal = first.Length == second.Length;

			if (!equal)
				return equal;

			for (int i = 0; i < first.Length; i++)
			{
				if (first[i] != second[i])
					return false;
			}

			return equal;
		}

		/// <summary>
		/// Compares against the full encoding, tag and length bytes included, not just the content.
		/// Encoding here may also fill content from the children.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool MatchesEncoding(byte[] other)
		{
			return BytesEqual((byte[])EncodeNode(this), other);
		}

		/// <summary>
		/// Compares only the stored content field, without running Encode first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ContentEquals(byte[] other)
		{
			return BytesEqual(content, other);
		}

		/// <summary>
		/// A null child is ignored and returned as is. The returned node lets callers keep building
		/// on it. ArrayList accepts the same node more than once, and it is then encoded once per
		/// entry.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Asn1Element AddChild(Asn1Element child)
		{
			if (child != null)
			{
				if (children == null)
					children = new System.Collections.ArrayList();

				AddToList(children, child);
			}

			return child;
		}

		/// <summary>
		/// The body is the concatenation of every child's encoding when children exist, else the
		/// stored content. Children are encoded through the virtual Encode, so subclass overrides
		/// take part.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual byte[] Encode()
		{
			byte[] body = null;

			int lengthByte = 0;

			byte[] result;

			if (ChildCount > 0)
			{
				int totalLength = 0;

				System.Collections.ArrayList encodedChildren = new System.Collections.ArrayList();

				// Each child's bytes are kept so that the total length is known before the body
				// array is allocated.
				System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)GetChildEnumerator(children);

				try
				{
					while (MoveNextItem(enumerator))
					{
						Asn1Element child = (Asn1Element)CurrentItem(enumerator);
						byte[] encodedChild = (byte[])EncodeNode(child);
						AddToList(encodedChildren, encodedChild);
						totalLength += encodedChild.Length;
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						DisposeObject(disposable);
					}
				}

				body = new byte[totalLength];

				int offset = 0;
				// The second pass copies the kept parts back to back in child order.
				for (int i = 0; i < ListCount(children); i++)
				{
					byte[] part = (byte[])GetItemAt(encodedChildren, i);
					CopyBytes(part, 0, body, offset, part.Length);
					offset += part.Length;
				}
			}
			else if (content != null)
			{
				body = content;
			}

			// With no children and no content, the result is the tag followed by a zero length
			// byte.
			if (body == null)
			{
				result = new byte[2];
			}
			else
			{
				int length = body.Length;

				// Short form: lengths up to 127 fit in the length byte itself.
				if (length <= 127)
				{
					result = new byte[2 + length];
					CopyBytes(body, 0, result, 2, length);
					lengthByte = length;
				}
				else if (length <= 255)
				{
					// Long form: 0x81 to 0x84 give the number of big-endian length bytes that
					// follow. Example: a 200-byte body gets the header 81 C8.
					result = new byte[3 + length];
					CopyBytes(body, 0, result, 3, length);
					lengthByte = 129;
					result[2] = (byte)length;
				}
				else if (length <= 65535)
				{
					// Example: a 300-byte body gets 82 01 2C, since 300 = 0x012C is split into a
					// high byte and a low byte.
					result = new byte[4 + length];
					CopyBytes(body, 0, result, 4, length);
					lengthByte = 130;
					result[2] = (byte)(length >> 8);
					result[3] = (byte)length;
				}
				else if (length <= 16777215)
				{
					result = new byte[5 + length];
					CopyBytes(body, 0, result, 5, length);
					lengthByte = 131;
					result[2] = (byte)(length >> 16);
					result[3] = (byte)(length >> 8);
					result[4] = (byte)length;
				}
				else
				{
					result = new byte[6 + length];
					CopyBytes(body, 0, result, 6, length);
					lengthByte = 132;
					result[2] = (byte)(length >> 24);
					result[3] = (byte)(length >> 16);
					result[4] = (byte)(length >> 8);
					result[5] = (byte)length;
				}

				// Caches the built body as content on the first encode. Children are checked
				// first, so later encodes still rebuild from the children rather than from this
				// cache.
				if (content == null)
				{
					content = body;
				}
			}

			result[0] = tag;
			result[1] = (byte)lengthByte;

			return result;
		}

		/// <summary>
		/// Reads one header and value starting at offset. On return, offset points at the first
		/// value byte, not past it, so the caller must add length itself; value is a copy of those
		/// bytes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void ReadTagLengthValue(byte[] data, ref int offset, out byte tag, out int length, out byte[] value)
		{
			tag = data[offset++];

			length = data[offset++];

			// With the high bit set, the low seven bits count the big-endian length bytes that
			// follow, using the same overflow guard as the byte-array constructor.
			if ((length & 128) == 128)
			{
				int lengthOfLength = length & 127;
				length = 0;
				for (int i = 0; i < lengthOfLength; i++)
				{
					if (length > data.Length / 256)
						throw new System.ArgumentException();
					length = length * 256 + data[offset++];
				}
			}

			// offset now sits after the header, so this checks that the value fits in what remains
			// of data.
			if (length > data.Length - offset)
				throw new System.ArgumentException();

			value = new byte[length];

			CopyBytes(data, offset, value, 0, length);
		}

		// Reads the child nodes held in data between offset and end; constructed children are
		// parsed in turn. Zero tags (trailing padding) are skipped.
		protected void ParseChildren(byte[] data, ref int offset, int end)
		{
			// At least two bytes must remain for a tag and a length byte, so a single trailing
			// byte ends the loop. Each pass moves offset past the header inside ReadTagLengthValue
			// and past the value below, so the walk always advances.
			while (offset < end - 1)
			{
				byte childTag;
				int length;
				byte[] value;
				ReadTagLengthValue(data, ref offset, out childTag, out length, out value);
				if (childTag != 0)
				{
					// Each child keeps its value bytes as content, in addition to any children
					// parsed from them.
					Asn1Element child = AddChild(new Asn1Element(childTag, value));
					if ((childTag & 32) == 32)
					{
						// The recursion runs on a copy of offset, so the outer walk moves only by
						// the length added below, which skips the whole child value.
						int childOffset = offset;
						child.ParseChildren(data, ref childOffset, childOffset + length);
					}
				}
				offset += length;
			}
		}

		/// <summary>
		/// Returns null instead of throwing when there are no children or the index is past the
		/// end. A negative index makes ArrayList throw ArgumentOutOfRangeException, which is
		/// caught, so it also yields null.
		/// </summary>
		public Asn1Element this[int index]
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Asn1Element child = null;

				try
				{
					if (children != null && index < ListCount(children))
					{
						child = (Asn1Element)GetItemAt(children, index);
					}
				}
				catch (System.ArgumentOutOfRangeException)
				{
					child = null;
				}

				return child;
			}
		}

		/// <summary>
		/// Looks only at the child at index and returns it when its tag equals childTag; no other
		/// position is searched. It returns null on a tag mismatch or on any index the indexer
		/// would reject.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Asn1Element FindChildByTag(int index, byte childTag)
		{
			Asn1Element found = null;

			try
			{
				if (children != null && index < ListCount(children))
				{
					Asn1Element child = (Asn1Element)GetItemAt(children, index);
					if (GetTag(child) == childTag)
					{
						found = child;
					}
				}
			}
			catch (System.ArgumentOutOfRangeException)
			{
				found = null;
			}

			return found;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			AppendFormatPair(builder, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(26146), tag.ToString(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(26174)), GetNewLine());

			AppendFormatPair(builder, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(26182), Content.Length, GetNewLine());

			AppendText(builder, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(26216));

			AppendText(builder, GetNewLine());

			for (int i = 0; i < Content.Length; i++)
			{
				AppendFormatOne(builder, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(26234), Content[i].ToString(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(26246)));

				// Breaks the line after every 16 bytes. Example: with 40 bytes, breaks follow the
				// 16th and 32nd, and the last 8 bytes end without one.
				if ((i + 1) % 16 == 0)
				{
					AppendFormatArray(builder, GetNewLine(), new object[0]);
				}
			}

			return (string)BuilderToString(builder);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SaveToFile(string path)
		{
			System.IO.FileStream stream = default;

			if (path == null)
				throw new System.ArgumentNullException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(26254));

			stream = (System.IO.FileStream)OpenWriteFile(path);
			try
			{
				byte[] encoded = (byte[])EncodeNode(this);

				WriteStream(stream, encoded, 0, encoded.Length);

				FlushStream(stream);

				// The Dispose in the finally block still runs after this explicit close.
				CloseStream(stream);
			}
			finally
			{
				if (stream != null)
				{
					DisposeObject(stream);
				}
			}
		}

		/// <summary>
		/// Each static helper from here on casts its object arguments to the needed type and makes
		/// one framework call; an argument of the wrong type fails with InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CopyBytes(object source, int sourceOffset, object destination, int destinationOffset, int count)
		{
			// Offsets and count are in bytes, which equal element positions for the byte arrays
			// used here.
			System.Buffer.BlockCopy((System.Array)source, sourceOffset, (System.Array)destination, destinationOffset, count);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ListCount(object list)
		{
			return ((System.Collections.ArrayList)list).Count;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object EncodeNode(object node)
		{
			return ((Asn1Element)node).Encode();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CloneArray(object array)
		{
			return ((System.Array)array).Clone();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int AddToList(object list, object item)
		{
			return ((System.Collections.ArrayList)list).Add(item);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetChildEnumerator(object list)
		{
			return ((System.Collections.ArrayList)list).GetEnumerator();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CurrentItem(object enumerator)
		{
			return ((System.Collections.IEnumerator)enumerator).Current;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool MoveNextItem(object enumerator)
		{
			return ((System.Collections.IEnumerator)enumerator).MoveNext();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object disposable)
		{
			((System.IDisposable)disposable).Dispose();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetItemAt(object list, int index)
		{
			return ((System.Collections.ArrayList)list)[index];
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte GetTag(object node)
		{
			return ((Asn1Element)node).Tag;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNewLine()
		{
			return System.Environment.NewLine;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendFormatPair(object builder, object format, object first, object second)
		{
			return ((System.Text.StringBuilder)builder).AppendFormat((string)format, first, second);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendText(object builder, object text)
		{
			return ((System.Text.StringBuilder)builder).Append((string)text);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendFormatOne(object builder, object format, object argument)
		{
			return ((System.Text.StringBuilder)builder).AppendFormat((string)format, argument);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendFormatArray(object builder, object format, object arguments)
		{
			return ((System.Text.StringBuilder)builder).AppendFormat((string)format, (object[])arguments);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object BuilderToString(object builder)
		{
			return ((System.Text.StringBuilder)builder).ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object OpenWriteFile(object path)
		{
			// File.Create replaces the contents of any existing file at path.
			return System.IO.File.Create((string)path);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteStream(object stream, object buffer, int offset, int count)
		{
			((System.IO.Stream)stream).Write((byte[])buffer, offset, count);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void FlushStream(object stream)
		{
			((System.IO.Stream)stream).Flush();
		}

		/// <summary>
		/// Closing the stream also flushes it, and it releases the file handle.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseStream(object stream)
		{
			((System.IO.Stream)stream).Close();
		}
	}
}
