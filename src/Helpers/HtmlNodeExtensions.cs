/*
 * Appends to a node a new script element, made by the given document, holding the script as text.
 */
using HtmlAgilityPack;

namespace Calsania.WinRT.Helpers
{
    public static class HtmlNodeExtensions
    {
        public static void AddScriptNode(this HtmlNode node, HtmlDocument doc, string script)
        {
            HtmlNode scriptNode = doc.CreateElement("script");
            scriptNode.AppendChild(doc.CreateTextNode(script));
            node.AppendChild(scriptNode);
        }
    }
}
