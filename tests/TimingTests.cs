/*
 * The tests check through its public surface how the bar-code types read and write text, cap their
 * scale, and what PackedFraction keeps from a number.
 */
using Numeric;
using Pairing;
using Schedule;
using Timing;
using Xunit;

public class TimingTests
{
    [Fact]
    public void DurationReadsAndWritesWithAndWithoutCut()
    {
        // Indexes 0 and 2 give the start bar and 1 and -1 give the end bar, so the index
        // alternates by parity, negatives included.
        Duration both = "C12,10f200";
        Assert.Equal("C12,10f200", both.ToString());
        Assert.True(both.HasDistinctEnd());
        Assert.Equal(new[] { "C12", "C10", "C12", "C10" }, new[] { both[0].ToString(), both[1].ToString(), both[2].ToString(), both[-1].ToString() });

        Duration single = "C12f200";
        Assert.Equal("C12f200", single.ToString());
        Assert.False(single.HasDistinctEnd());
        Assert.Equal("C12", single[1].ToString());
        // Two equal diameters count as having no distinct end.
        Assert.False(new Duration("C12,12f200").HasDistinctEnd());
    }

    [Fact]
    public void DurationConsumesOnlyWhenAsked()
    {
        string text = "x C12f200 y";
        Assert.Equal("C12f200", Duration.TryParse(ref text).ToString());
        // Without the second argument the text is untouched; with true, the match is cut out and
        // the surrounding spaces remain.
        Assert.Equal("x C12f200 y", text);
        Duration.TryParse(ref text, true);
        Assert.Equal("x  y", text);
    }

    [Fact]
    public void ScaleIsMirroredAndCappedAt1000()
    {
        Assert.Equal(1000, new Duration("C12f2500").GetScale());
        var duration = new Duration("C12f200");
        duration.SetScale(-7);
        Assert.Equal(7, duration.GetScale());
        // Span caps the count at 1000 just as Duration caps its scale.
        Assert.Equal("C12f1000", new Span("C12f1500").ToString());
    }

    [Fact]
    public void TextThatDoesNotMatchGivesNothing()
    {
        string text = "hello", empty = "";
        Assert.Null(Duration.TryParse(ref text));
        Assert.Null(Duration.TryParse(ref empty));
        // TryParse gives null for text that does not match, while the constructor gives a value
        // that prints as empty.
        Assert.Equal("", new Duration("hello").ToString());
        Assert.Null(Span.TryParse(ref text));
        Assert.Equal("", new Offset("x").ToString());
    }

    [Fact]
    public void OffsetAndSpanReadTheirParts()
    {
        Assert.Equal("x12", new Offset("x12f3").ToString());
        Span span = "C12f200";
        Assert.Equal(200, span.GetCount());
        Assert.True((Offset) span == new Offset("C12"));
        Assert.True((Offset) new Duration("C12,10f200") == new Offset("C12"));
    }

    [Fact]
    public void PackedFractionKeepsSevenBitsAndAHalf()
    {
        // 2.3 is stored as 2.5, and 130 keeps seven bits: 130 - 128 = 2.
        PackedFraction half = 2.3f;
        Assert.Equal("2.5", half.ToString());
        Assert.Equal(2.5f, (float) half);
        Assert.Equal(2, (int) (PackedFraction) 130f);
        Assert.Equal(2, (int) (PackedFraction) 130);
        // Against an int, 2.5 counts as equal to 2, but against a PackedFraction of 2 the half
        // makes it differ.
        Assert.True(half == 2);
        Assert.True(half != (PackedFraction) 2);
        Assert.Equal("", new Duration((Tag) "C", 0.5f, 200).ToString());
    }
}
