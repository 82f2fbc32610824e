/*
 * Reads and writes compact text tokens such as "a12,20f5" as small value structs: Duration (label,
 * start, optional end, scale), Offset (label, weight) and Span (label, amount, count). Each struct
 * builds one regex in its static constructor, and every instance shares it. TryParse takes the
 * leftmost match, turns its digit groups into PackedFraction and int values, and can strip that
 * match from the caller's string so tokens are read one after another. The string constructors and
 * implicit string conversions wrap TryParse and leave every field zero when nothing matches.
 * ToString rebuilds the token, or returns "" when its key fields are zero. Duration and Span
 * convert explicitly to Offset.
 */
using System;
using System.Text.RegularExpressions;
using Numeric;
using Pairing;

namespace Timing
{
    /// <summary>
    /// A labelled start with an optional end and a scale kept in 0..1000. An end of zero means no
    /// end, and GetEffectiveEnd then falls back to start.
    /// </summary>
    internal struct Duration
    {
        public Tag Label;
        private PackedFraction start;
        /// <summary>
        /// The zero checks against this field use the int overload, which compares only the whole
        /// part, so an end of 0.5 also reads as absent.
        /// </summary>
        private PackedFraction end;
        private ushort scale;
        private static Regex pattern;

        public int GetScale() => scale;

        /// <summary>
        /// Drops the sign and caps the value at 1000 so it fits the ushort, e.g. -1500 becomes
        /// 1500, then 1000.
        /// </summary>
        public void SetScale(int value)
        {
            if (value < 0) value = -value;
            if (value > 1000) value = 1000;
            scale = (ushort) value;
        }

        public Duration(Tag label, PackedFraction start, int scale)
        {
            Label = label;
            this.start = start;
            end = 0;
            // Every field must be assigned before the struct constructor may call the instance
            // method SetScale.
            this.scale = 0;
            SetScale(scale);
        }

        /// <summary>
        /// When no match is found, all fields stay zero, so ToString gives "" and Label prints as
        /// empty.
        /// </summary>
        public Duration(string text)
        {
            Label = (Tag) 0;
            start = 0;
            end = 0;
            scale = 0;
            var nullable = TryParse(ref text);
            if (nullable.HasValue)
            {
                Label = nullable.Value.Label;
                start = nullable.Value.start;
                end = nullable.Value.end;
                scale = nullable.Value.scale;
            }
        }

        public PackedFraction GetStart() => start;

        public PackedFraction GetEffectiveEnd() => end == 0 ? start : end;

        /// <summary>
        /// The first check compares the whole part only and the second compares the full bits, so
        /// start 3 with end 3.5 counts as distinct.
        /// </summary>
        public bool HasDistinctEnd() => end != 0 && start != end;

        /// <summary>
        /// The sign of the index is dropped, even indexes give the start and odd ones give the
        /// effective end, e.g. -3 becomes 3 and yields the end; both carry Label.
        /// </summary>
        public Offset this[int index]
        {
            get
            {
                if (index < 0) index = -index;
                if (index == 0) return new Offset(Label, GetStart());
                if (index == 1) return new Offset(Label, GetEffectiveEnd());
                return index%2 == 0 ? new Offset(Label, GetStart()) : new Offset(Label, GetEffectiveEnd());
            }
        }

        /// <summary>
        /// Matches anywhere in the text, not the whole string: "xa12,20f5y" gives label a, start
        /// 12, end 20, scale 5, and with consume the text becomes "xy".
        /// </summary>
        public static Duration? TryParse(ref string text, bool consume = false)
        {
            if (string.IsNullOrEmpty(text)) return null;

            if (pattern.IsMatch(text))
            {
                var match = pattern.Match(text);
                var label = (Tag) match.Groups["id"].Value;
                // PackedFraction keeps seven bits of the whole part, so "130" is stored as 2.
                var startValue = (PackedFraction) float.Parse(match.Groups["start"].Value);
                // The group allows up to 9999, and SetScale then caps it at 1000.
                var scaleValue = int.Parse(match.Groups["scale"].Value);
                // Replace with a count of 1 removes the same leftmost match read above.
                if (consume) text = pattern.Replace(text, "", 1);
                var result = new Duration(label, startValue, scaleValue);
                // The optional end group becomes the end. Without it the end stays zero.
                if (match.Groups["end"].Value != "") result.end = float.Parse(match.Groups["end"].Value);
                return result;
            }

            return null;
        }

        public override string ToString()
        {
            // A whole start of zero or a zero scale gives "", the same as the result of a failed
            // parse.
            if (start == 0 || scale == 0) return "";

            // Label a, start 12, end 20 and scale 5 give "a12,20f5", and the end part is left out
            // when the end's whole part is zero.
            return Label.ToString() + start + (end != 0 ? "," + end : "") + "f" + scale;
        }

        public static implicit operator Duration(string text) => new Duration(text);

        /// <summary>
        /// Only the start is carried over; the end and scale are dropped.
        /// </summary>
        public static explicit operator Offset(Duration value) => new Offset(value.Label, value.start);

        /// <summary>
        /// Start and end are compared by their full bits, so halves count.
        /// </summary>
        public static bool operator ==(Duration left, Duration right) => left.Label == right.Label && left.start == right.start && left.end == right.end && left.scale == right.scale;

        public static bool operator !=(Duration left, Duration right) => left.Label != right.Label || left.start != right.start || left.end != right.end || left.scale != right.scale;

        public override bool Equals(object obj) => obj is Duration && (Duration) obj == this;

        static Duration()
        {
            // One character of any kind as id, one to three digits of start, an optional comma
            // with one to three digits of end, a literal f, then one to four digits of scale.
            pattern = new Regex("(?<id>.)(?<start>\\d{1,3})(,(?<end>\\d{1,3}))?f(?<scale>\\d{1,4})");
        }
    }
}
namespace Pairing
{
    /// <summary>
    /// A label paired with a weight, written as one character followed by one to three digits, e.g.
    /// "b40".
    /// </summary>
    internal struct Offset
    {
        public Tag Label;
        public PackedFraction Weight;
        private static Regex pattern;

        public Offset(Tag label, PackedFraction weight)
        {
            Label = label;
            Weight = weight;
        }

        public Offset(string text)
        {
            Label = (Tag) 0;
            Weight = 0;
            var nullable = TryParse(ref text);
            if (nullable.HasValue)
            {
                Label = nullable.Value.Label;
                Weight = nullable.Value.Weight;
            }
        }

        /// <summary>
        /// This shorter pattern also matches the head of a Duration token: "a12,20f5" reads as
        /// label a with weight 12.
        /// </summary>
        public static Offset? TryParse(ref string text, bool consume = false)
        {
            if (string.IsNullOrEmpty(text)) return null;

            if (pattern.IsMatch(text))
            {
                var match = pattern.Match(text);
                var label = (Tag) match.Groups["id"].Value;
                var weight = (PackedFraction) float.Parse(match.Groups["weight"].Value);
                if (consume) text = pattern.Replace(text, "", 1);
                return new Offset(label, weight);
            }

            return null;
        }

        public override string ToString()
        {
            // The int overload compares only the whole part, so a weight of 0.5 prints as "".
            if (Weight == 0) return "";
            return Label.ToString() + Weight.ToString();
        }

        public static implicit operator Offset(string text) => new Offset(text);

        /// <summary>
        /// Weights are compared by their full bits, so 2 and 2.5 differ here.
        /// </summary>
        public static bool operator ==(Offset left, Offset right)
        {
            return left.Label == right.Label && left.Weight == right.Weight;
        }

        public static bool operator !=(Offset left, Offset right)
        {
            return left.Label != right.Label || left.Weight != right.Weight;
        }

        public override bool Equals(object obj) => obj is Offset && (Offset) obj == this;

        static Offset()
        {
            pattern = new Regex("(?<id>.)(?<weight>\\d{1,3})");
        }
    }
}
namespace Schedule
{
    /// <summary>
    /// A label, an amount and a count kept in 0..1000, written like "c7f30".
    /// </summary>
    internal struct Span
    {
        public Tag Label;
        public PackedFraction Amount;
        private ushort count;
        private static Regex pattern;
        public int GetCount() => count;

        /// <summary>
        /// Same rule as Duration.SetScale: the sign is dropped and the value is capped at 1000.
        /// </summary>
        public void SetCount(int value)
        {
            if (value < 0) value = -value;
            if (value > 1000) value = 1000;
            count = (ushort) value;
        }

        public Span(Tag label, PackedFraction amount, int count)
        {
            Label = label;
            Amount = amount;
            this.count = 0;
            SetCount(count);
        }

        public Span(string text)
        {
            Label = (Tag) 0;
            Amount = 0;
            count = 0;
            var nullable = TryParse(ref text);
            if (nullable.HasValue)
            {
                Label = nullable.Value.Label;
                Amount = nullable.Value.Amount;
                count = nullable.Value.count;
            }
        }

        public static Span? TryParse(ref string text, bool consume = false)
        {
            if (string.IsNullOrEmpty(text)) return null;

            if (pattern.IsMatch(text))
            {
                var match = pattern.Match(text);
                var label = (Tag) match.Groups["id"].Value;
                var amount = (PackedFraction) float.Parse(match.Groups["amount"].Value);
                var countValue = int.Parse(match.Groups["count"].Value);
                if (consume) text = pattern.Replace(text, "", 1);
                return new Span(label, amount, countValue);
            }

            return null;
        }

        public override string ToString()
        {
            if (Amount == 0 || count == 0) return "";

            return Label.ToString() + Amount.ToString() + "f" + count;
        }

        public static implicit operator Span(string text) => new Span(text);

        /// <summary>
        /// The count is dropped; only label and amount go over.
        /// </summary>
        public static explicit operator Offset(Span value) => new Offset(value.Label, value.Amount);

        static Span()
        {
            pattern = new Regex("(?<id>.)(?<amount>\\d{1,3})f(?<count>\\d{1,4})");
        }
    }
}
namespace Numeric
{
    /// <summary>
    /// One byte: the low seven bits hold a whole part of 0..127, and the top bit adds one half.
    /// </summary>
    internal struct PackedFraction
    {
        internal byte bits;

        /// <summary>
        /// Only seven bits are kept, so 130 becomes 2 and -1 becomes 127.
        /// </summary>
        private PackedFraction(int value)
        {
            bits = (byte) (value & 0x7f);
        }

        /// <summary>
        /// Truncates toward zero, and any positive remainder sets the half flag, so 2.3 and 2.9
        /// both become 2.5. A negative input leaves a negative remainder, so it never gets the
        /// flag.
        /// </summary>
        private PackedFraction(float value)
        {
            var whole = Math.Truncate(value);
            bits = (byte) ((int) whole & 0x7f);
            if (value - whole > 0) bits = (byte) (bits | 0x80);
        }

        public int GetWhole() => bits & 0x7f;

        public float GetValue()
        {
            float f = bits & 0x7f;
            if ((bits & 0x80) > 0) f += 0.5f;
            return f;
        }

        public override string ToString()
        {
            var f = bits & 0x7f;
            // Prints "2.5" when the half flag is set and "2" otherwise.
            return (bits & 0x80) > 0 ? (f + ".5") : f.ToString();
        }

        public static implicit operator PackedFraction(int value) => new PackedFraction(value);

        public static implicit operator PackedFraction(float value) => new PackedFraction(value);

        /// <summary>
        /// Dropping the half: 2.5 converts to 2.
        /// </summary>
        public static implicit operator int(PackedFraction value) => value.GetWhole();

        public static explicit operator float(PackedFraction value) => value.GetValue();

        /// <summary>
        /// The int overloads compare whole parts only, while the float ones include the half, so
        /// 2.5 == 2 is true but 2.5 == 2.0f is false.
        /// </summary>
        public static bool operator >(PackedFraction left, int right) => left.GetWhole() > right;

        public static bool operator <(PackedFraction left, int right) => left.GetWhole() < right;

        public static bool operator >(PackedFraction left, float right) => left.GetValue() > right;

        public static bool operator <(PackedFraction left, float right) => left.GetValue() < right;

        public static bool operator ==(PackedFraction left, PackedFraction right) => left.bits == right.bits;

        public static bool operator !=(PackedFraction left, PackedFraction right) => left.bits != right.bits;

        public static bool operator ==(PackedFraction left, int right) => left.GetWhole() == right;

        public static bool operator !=(PackedFraction left, int right) => left.GetWhole() != right;

        public static bool operator ==(PackedFraction left, float right) => left.GetValue() == right;

        public static bool operator !=(PackedFraction left, float right) => left.GetValue() != right;

        /// <summary>
        /// int and float arguments pass through the same masking constructors first, so Equals(130)
        /// is true for a plain 2.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is int) return (PackedFraction) (int) obj == this;
            if (obj is float) return (PackedFraction) (float) obj == this;
            if (obj is PackedFraction) return (PackedFraction) obj == this;
            return false;
        }

        public override int GetHashCode() => bits.GetHashCode();

        /// <summary>
        /// All three products use only the whole part, e.g. 2.5 times 3.0 gives 6.0.
        /// </summary>
        public static double operator *(PackedFraction left, double right) => right * left.GetWhole();

        public static double operator *(PackedFraction left, int right) => right * left.GetWhole();

        public static double operator *(PackedFraction left, PackedFraction right) => left.GetWhole() * right.GetWhole();
    }

    /// <summary>
    /// The one character that the patterns' id group captures; (Tag) 0 is the empty tag and prints
    /// as empty.
    /// </summary>
    internal struct Tag
    {
        internal char value;

        private Tag(char value)
        {
            this.value = value;
        }

        public override string ToString() => value == 0 ? "" : value.ToString();

        /// <summary>
        /// The int is cast to char, e.g. 65 gives 'A'.
        /// </summary>
        public static explicit operator Tag(int value) => new Tag((char) value);

        /// <summary>
        /// Only the first character is kept: "ab" gives 'a', and null or "" gives the empty tag.
        /// </summary>
        public static explicit operator Tag(string text) => new Tag(string.IsNullOrEmpty(text) ? (char) 0 : text[0]);

        public static bool operator ==(Tag left, Tag right) => left.value == right.value;

        public static bool operator !=(Tag left, Tag right) => left.value != right.value;

        public override bool Equals(object obj) => obj is Tag && (Tag) obj == this;

        public override int GetHashCode() => value.GetHashCode();
    }
}
