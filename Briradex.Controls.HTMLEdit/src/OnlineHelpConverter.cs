/*
 * Loads the markup into an HtmlAgilityPack document and walks its top-level nodes through the
 * recursive Write, which appends every kept node to a single StringBuilder. For each element,
 * Write first checks the two tag sets and then filters each attribute, asking IsScriptUrl about
 * its value. Nodes that are neither text nor element, such as comments, are skipped.
 */
namespace Briradex.Controls.HTMLEdit
{
    using HtmlAgilityPack;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Cleans markup for the online help: scripts, embedded objects, form fields, comments, event
    /// handler attributes and script URLs are removed, prefixed (Office) tags are unwrapped, and
    /// the rest is written with lower-case names and double-quoted attributes, so that IE's
    /// upper-case innerHTML and the stored text compare equal.
    /// </summary>
    public static class OnlineHelpConverter
    {
        /// <summary>
        /// A listed element is dropped together with all of its content, not just its tags.
        /// </summary>
        private static readonly HashSet<string> Removed = new HashSet<string>
        {
            "script", "style", "iframe", "frame", "frameset", "object", "embed", "applet",
            "form", "input", "button", "select", "textarea", "link", "meta", "base"
        };

        /// <summary>
        /// These elements are written as an opening tag only, with no children and no closing tag.
        /// </summary>
        private static readonly HashSet<string> Empty = new HashSet<string>
        {
            "br", "hr", "img", "area", "col", "wbr"
        };

        public static string SanitizeHtml(string html)
        {
            // Null or empty input gives an empty string.
            if (string.IsNullOrEmpty(html))
                return "";
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            var sb = new StringBuilder();
            foreach (var node in doc.DocumentNode.ChildNodes)
                Write(node, sb);
            return sb.ToString();
        }

        private static void Write(HtmlNode node, StringBuilder sb)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                // Text is copied as HtmlAgilityPack holds it, so entities such as &amp; stay
                // encoded.
                sb.Append(((HtmlTextNode)node).Text);
                return;
            }
            if (node.NodeType != HtmlNodeType.Element || Removed.Contains(node.Name))
                return;
            // A prefixed tag such as o:p loses its own tags, but its children are still written in
            // its place.
            bool unwrap = node.Name.Contains(":");
            if (!unwrap)
            {
                sb.Append('<').Append(node.Name);
                foreach (var attribute in node.Attributes)
                {
                    string name = attribute.Name.ToLowerInvariant();
                    string value = attribute.Value ?? "";
                    // Any attribute whose name starts with "on" is dropped, as is any value that
                    // reads as a script URL.
                    if (name.StartsWith("on") || IsScriptUrl(value))
                        continue;
                    // Inner double quotes become &quot; so that the value cannot end the quoted
                    // attribute early.
                    sb.Append(' ').Append(name).Append("=\"").Append(value.Replace("\"", "&quot;")).Append('"');
                }
                sb.Append('>');
                if (Empty.Contains(node.Name))
                    return;
            }
            foreach (var child in node.ChildNodes)
                Write(child, sb);
            if (!unwrap)
                sb.Append("</").Append(node.Name).Append('>');
        }

        private static bool IsScriptUrl(string value)
        {
            // Whitespace is removed everywhere in the value, not only at the ends, so " Java
            // Script:x" becomes "javascript:x" and is matched.
            string url = new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray()).ToLowerInvariant();
            return url.StartsWith("javascript:") || url.StartsWith("vbscript:");
        }
    }
}
