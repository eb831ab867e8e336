/*
 * Holds small helper types for a column detector: predicate methods that each test one element
 * against a field the caller assigns first, a factory that rewraps a paragraph, and two
 * record-like holders, Glyph and PageLayout. The predicate objects are meant to be filled in and
 * then passed as delegates, as HasSegmentFor does with a ColumnSpanMatcher. Glyph and PageLayout
 * compare by runtime type plus every field and hash the same fields. They also print through a
 * shared ToString pattern built on AppendFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using PdfParserLibrary.DocumentModel;

internal sealed partial class ColumnDetector2
{
	private sealed partial class LeftmostSearchState
	{
		/// <summary>
		/// True when the entry of Finder.indexes at the given position equals ExpectedValue, so
		/// both Finder and ExpectedValue must be set before the call.
		/// </summary>
		internal bool Matches(int index)
		{
			return this.Finder.indexes[index] == this.ExpectedValue;
		}
	}

	private sealed class ColumnFit
	{
		public List<(double, double)> Segments;

		public ColumnFit()
		{
		}

		/// <summary>
		/// Wraps the block in a ColumnSpanMatcher and returns true once one segment passes
		/// CoversMostOfWidth. An empty Segments list yields false, and a null one makes Any throw
		/// ArgumentNullException.
		/// </summary>
		internal bool HasSegmentFor(TextLine block)
		{
			ColumnDetector2.ColumnSpanMatcher coverage = new ColumnDetector2.ColumnSpanMatcher();
			coverage.block = block;
			return this.Segments.Any(new Func<ValueTuple<double, double>, bool>(coverage.CoversMostOfWidth));
		}
	}

	/// <summary>
	/// Value holder for one character with its bounds, a scale and an ordering number; equality and
	/// hashing cover all four fields.
	/// </summary>
	private sealed class Glyph : IEquatable<ColumnDetector2.Glyph>
	{
		private char character;

		private Rect bounds;

		private double scale;

		private int order;

		private Type GetRuntimeType()
		{
			return typeof(ColumnDetector2.Glyph);
		}

		public char GetCharacter()
		{
			return this.character;
		}

		public void SetCharacter(char value)
		{
			this.character = value;
		}

		public Rect GetBounds()
		{
			return this.bounds;
		}

		public void SetBounds(Rect value)
		{
			this.bounds = value;
		}

		public double GetScale()
		{
			return this.scale;
		}

		public void SetScale(double value)
		{
			this.scale = value;
		}

		public int GetOrder()
		{
			return this.order;
		}

		public void SetOrder(int value)
		{
			this.order = value;
		}

		public Glyph(char character, Rect bounds, double scale, int order)
		{
			this.character = character;
			this.bounds = bounds;
			this.scale = scale;
			this.order = order;
		}

		/// <summary>
		/// Assigns each of the four fields from the original, and is reached only through Clone.
		/// </summary>
		private Glyph(ColumnDetector2.Glyph original)
		{
			this.character = original.character;
			this.bounds = original.bounds;
			this.scale = original.scale;
			this.order = original.order;
		}

		/// <summary>
		/// Builds the text from a decoded prefix and separator, then the fields, then a space and a
		/// closing brace. AppendFields always returns true, so the space is always written.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder(StringTable.Decode(-430486830));
			stringBuilder.Append(StringTable.Decode(-430503722));
			if (this.AppendFields(stringBuilder))
			{
				stringBuilder.Append(' ');
			}
			stringBuilder.Append('}');
			return stringBuilder.ToString();
		}

		private bool AppendFields(StringBuilder builder)
		{
			// Throws InsufficientExecutionStackException rather than overflowing the stack when
			// formatting nests too deeply.
			RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append(StringTable.Decode(-430486813));
			builder.Append(this.GetCharacter().ToString());
			builder.Append(StringTable.Decode(-430502982));
			builder.Append(this.GetBounds().ToString());
			builder.Append(StringTable.Decode(-430486796));
			builder.Append(this.GetScale().ToString());
			builder.Append(StringTable.Decode(-430486264));
			builder.Append(this.GetOrder().ToString());
			return true;
		}

		public static bool operator !=(ColumnDetector2.Glyph left, ColumnDetector2.Glyph right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Checks references first, so two nulls are equal and a null left with a non-null right is
		/// unequal without calling Equals.
		/// </summary>
		public static bool operator ==(ColumnDetector2.Glyph left, ColumnDetector2.Glyph right)
		{
			return (object)left == (object)right || ((object)left != null && left.Equals(right));
		}

		public override int GetHashCode()
		{
			// Folds the type hash and each field hash with the multiplier -1521134295, and
			// overflow wraps in the default unchecked context. The same fields feed Equals, so
			// equal glyphs always give equal hashes.
			return (((EqualityComparer<Type>.Default.GetHashCode(this.GetRuntimeType()) * -1521134295 + EqualityComparer<char>.Default.GetHashCode(this.character)) * -1521134295 + EqualityComparer<Rect>.Default.GetHashCode(this.bounds)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(this.scale)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(this.order);
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as ColumnDetector2.Glyph);
		}

		public bool Equals(ColumnDetector2.Glyph other)
		{
			// Compares field by field through the default comparers. For the double scale, this
			// treats NaN as equal to NaN, unlike the == operator on doubles.
			return (object)this == (object)other || ((object)other != null && this.GetRuntimeType() == other.GetRuntimeType() && EqualityComparer<char>.Default.Equals(this.character, other.character) && EqualityComparer<Rect>.Default.Equals(this.bounds, other.bounds) && EqualityComparer<double>.Default.Equals(this.scale, other.scale) && EqualityComparer<int>.Default.Equals(this.order, other.order));
		}

		public ColumnDetector2.Glyph Clone()
		{
			return new ColumnDetector2.Glyph(this);
		}

		/// <summary>
		/// Lets callers write var (c, b, s, o) = glyph to unpack all four fields through the
		/// getters.
		/// </summary>
		public void Deconstruct(out char character, out Rect bounds, out double scale, out int order)
		{
			character = this.GetCharacter();
			bounds = this.GetBounds();
			scale = this.GetScale();
			order = this.GetOrder();
		}
	}

	private sealed class OverlapFilter
	{
		public TextLine Anchor;

		public OverlapFilter()
		{
		}

		/// <summary>
		/// Requires a non-empty group, vertical overlap of at least half the anchor's height, and
		/// then strictly positive horizontal overlap. For an anchor 10 high, 5 of vertical overlap
		/// passes and 4.9 fails, and a group that only touches the anchor horizontally, with
		/// overlap 0, is rejected.
		/// </summary>
		internal bool IsAdjacentTo(TextBlockGroup group)
		{
			if (group.Pairs.Count > 0)
			{
			    if (this.Anchor.Bounds.VerticalOverlap(group.Bounds2) >= this.Anchor.Bounds.Height * 0.5)
			    {
			        return this.Anchor.Bounds.HorizontalOverlap(group.Bounds2) > 0.0;
			    }
			}
			return false;
		}
	}

	private sealed class BlockFactory
	{
		public bool Preserve;

		public BlockFactory()
		{
		}

		/// <summary>
		/// Copies the paragraph's bounds, members, row index and row baseline into a new
		/// RequiredFlagHolder whose IsRequired comes from Preserve, then sets a fixed confidence of
		/// 0.85.
		/// </summary>
		internal ElementBase CreateScaled(Paragraph paragraph)
		{
			var holder = new RequiredFlagHolder
			{
				IsRequired = this.Preserve,
				Bounds2 = paragraph.Bounds2,
				Members = paragraph.Members,
				RowIndex = paragraph.RowIndex,
				RowBaseline = paragraph.RowBaseline
			};
			holder.SetConfidence(0.85);
			return holder;
		}
	}

	private sealed class YOrderComparer
	{
		public Rect ReferenceBounds;

		public YOrderComparer()
		{
		}

		/// <summary>
		/// Uses a strict comparison, so content at exactly the reference Y returns false.
		/// </summary>
		internal bool IsAbove(PageContent content)
		{
			return content.Bounds.Y > this.ReferenceBounds.Y;
		}
	}

	internal sealed partial class PageLayout : IEquatable<ColumnDetector2.PageLayout>
	{
    	/// <summary>
    	/// Field names differ from their accessors: Style backs GetSettings, Blocks backs GetLines,
    	/// ExtraBlocks backs GetExtraLines, Lines backs GetRuns and Runs backs GetGraphics.
    	/// </summary>
    	private LayoutNode Style;

    	private List<TextLine> Blocks;

    	private List<TextLine> ExtraBlocks;

    	private IReadOnlyList<Chunk> Lines;

    	private IReadOnlyList<Placement> Runs;

    	private Type GetRuntimeType()
    	{
    		return typeof(ColumnDetector2.PageLayout);
    	}

    	public LayoutNode GetSettings()
    	{
    		return this.Style;
    	}

    	public void SetSettings(LayoutNode value)
    	{
    		this.Style = value;
    	}

    	public List<TextLine> GetLines()
    	{
    		return this.Blocks;
    	}

    	public void SetLines(List<TextLine> value)
    	{
    		this.Blocks = value;
    	}

    	public List<TextLine> GetExtraLines()
    	{
    		return this.ExtraBlocks;
    	}

    	public void SetExtraLines(List<TextLine> value)
    	{
    		this.ExtraBlocks = value;
    	}

    	public IReadOnlyList<Chunk> GetRuns()
    	{
    		return this.Lines;
    	}

    	public void SetRuns(IReadOnlyList<Chunk> value)
    	{
    		this.Lines = value;
    	}

    	public IReadOnlyList<Placement> GetGraphics()
    	{
    		return this.Runs;
    	}

    	public void SetGraphics(IReadOnlyList<Placement> value)
    	{
    		this.Runs = value;
    	}

    	public PageLayout(LayoutNode settings, List<TextLine> lines, List<TextLine> extraLines, IReadOnlyList<Chunk> runs, IReadOnlyList<Placement> graphics)
    	{
    		this.Style = settings;
    		this.Blocks = lines;
    		this.ExtraBlocks = extraLines;
    		this.Lines = runs;
    		this.Runs = graphics;
    	}

    	/// <summary>
    	/// Copies references only, so the copy shares the same lists with the original, and a
    	/// change made to a list through one is visible through the other.
    	/// </summary>
    	private PageLayout(ColumnDetector2.PageLayout original)
    	{
    		this.Style = original.Style;
    		this.Blocks = original.Blocks;
    		this.ExtraBlocks = original.ExtraBlocks;
    		this.Lines = original.Lines;
    		this.Runs = original.Runs;
    	}

    	public override string ToString()
    	{
    		StringBuilder stringBuilder = new StringBuilder(StringTable.Decode(-430486246));
    		stringBuilder.Append(StringTable.Decode(-430503722));
    		if (this.AppendFields(stringBuilder))
    		{
    			stringBuilder.Append(' ');
    		}
    		stringBuilder.Append('}');
    		return stringBuilder.ToString();
    	}

    	/// <summary>
    	/// Each getter's result goes through Append(object), which uses that value's ToString and
    	/// appends nothing for a null field.
    	/// </summary>
    	private bool AppendFields(StringBuilder builder)
    	{
    		RuntimeHelpers.EnsureSufficientExecutionStack();
    		builder.Append(StringTable.Decode(-430486225));
    		builder.Append(this.GetSettings());
    		builder.Append(StringTable.Decode(-430486211));
    		builder.Append(this.GetLines());
    		builder.Append(StringTable.Decode(-430486196));
    		builder.Append(this.GetExtraLines());
    		builder.Append(StringTable.Decode(-430486169));
    		builder.Append(this.GetRuns());
    		builder.Append(StringTable.Decode(-430486154));
    		builder.Append(this.GetGraphics());
    		return true;
    	}

    	public static bool operator !=(ColumnDetector2.PageLayout left, ColumnDetector2.PageLayout right)
    	{
    		return !(left == right);
    	}

    	public static bool operator ==(ColumnDetector2.PageLayout left, ColumnDetector2.PageLayout right)
    	{
    		return (object)left == (object)right || ((object)left != null && left.Equals(right));
    	}

    	public override int GetHashCode()
    	{
    		// Combines the type hash and all five field hashes the same way Glyph does.
    		// List<TextLine> does not override GetHashCode, so two layouts holding equal but
    		// separate line lists usually hash differently.
    		return ((((EqualityComparer<Type>.Default.GetHashCode(this.GetRuntimeType()) * -1521134295 + EqualityComparer<LayoutNode>.Default.GetHashCode(this.Style)) * -1521134295 + EqualityComparer<List<TextLine>>.Default.GetHashCode(this.Blocks)) * -1521134295 + EqualityComparer<List<TextLine>>.Default.GetHashCode(this.ExtraBlocks)) * -1521134295 + EqualityComparer<IReadOnlyList<Chunk>>.Default.GetHashCode(this.Lines)) * -1521134295 + EqualityComparer<IReadOnlyList<Placement>>.Default.GetHashCode(this.Runs);
    	}

    	public override bool Equals(object obj)
    	{
    		// An argument that is not a PageLayout becomes null through the as cast and is passed
    		// on to the typed Equals overload.
    		return this.Equals(obj as ColumnDetector2.PageLayout);
    	}
	}
}
