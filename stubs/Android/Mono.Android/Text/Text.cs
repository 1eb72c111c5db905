// Stand-in for Android.Text of Mono.Android: HTML turned into the text a text view shows, key listeners,
// movement methods and link masks.
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public static class Html
    {
        private static readonly Regex Whitespace = new Regex(@"\s+");
        private static readonly Regex LineBreak = new Regex(@"<br\s*/?>", RegexOptions.IgnoreCase);
        private static readonly Regex BlockEnd = new Regex(@"</?(p|div|h[1-6]|ul|ol|li|blockquote)\b[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex ListItem = new Regex(@"<li\b[^>]*>", RegexOptions.IgnoreCase);
        private static readonly Regex Tag = new Regex(@"<[^>]*>");

        [System.Obsolete("deprecated")]
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// The text the HTML shows: tags dropped, entities decoded, white space collapsed, with line breaks
        /// for br and blank lines around blocks (one line break between list items).
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            string text = Whitespace.Replace(source ?? string.Empty, " ");
            text = LineBreak.Replace(text, "\n");
            text = ListItem.Replace(text, "\n\u2022 ");
            text = BlockEnd.Replace(text, "\n\n");
            text = WebUtility.HtmlDecode(Tag.Replace(text, string.Empty));
            var lines = text.Split('\n').Select(l => l.Trim());
            text = Regex.Replace(string.Join("\n", lines), "\n{3,}", "\n\n").Trim('\n');
            return new SpannedString(text);
        }

        private sealed class SpannedString : Java.Lang.Object, ISpanned
        {
            private readonly string _text;

            public SpannedString(string text)
            {
                _text = text;
            }

            public int Length() => _text.Length;

            public char CharAt(int index) => _text[index];

            public override string ToString() => _text;
        }
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener : Android.Runtime.IJavaObject
    {
    }

    public interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    /// <summary>
    /// Lets only the given characters be typed.
    /// </summary>
    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        private DigitsKeyListener(string accepted)
        {
            AcceptedChars = accepted.ToCharArray();
        }

        public char[] AcceptedChars { get; }

        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);
    }

    /// <summary>
    /// Makes links in a text view follow taps.
    /// </summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Util
{
    [System.Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15,
    }
}
