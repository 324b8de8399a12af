// Stand-in for the CommonMark.NET library (Markdown → formatted text), which no registry here
// serves: the members DataPolicy's Util and TextMeshProFormatter call. Parsing is done by the real
// Markdig package; its tree is handed over as CommonMark's Block/Inline nodes, which HtmlFormatter
// walks, calling WriteBlock/WriteInline on opening and on closing each node.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using CommonMark.Formatters;
using CommonMark.Syntax;
using Markdig;
using MD = Markdig.Syntax;
using MDI = Markdig.Syntax.Inlines;

namespace CommonMark
{
    public class CommonMarkSettings
    {
        static readonly CommonMarkSettings defaultSettings = new CommonMarkSettings();

        public static CommonMarkSettings Default { get { return defaultSettings; } }

        public Action<Block, TextWriter, CommonMarkSettings> OutputDelegate { get; set; }

        public Func<string, string> UriResolver { get; set; }
    }

    public class CommonMarkException : Exception
    {
        public CommonMarkException(string message, Block block) : base(message) { BlockElement = block; }
        public CommonMarkException(string message, Inline inline) : base(message) { InlineElement = inline; }
        public Block BlockElement { get; private set; }
        public Inline InlineElement { get; private set; }
    }

    public static class CommonMarkConverter
    {
        static readonly MarkdownPipeline pipeline = new MarkdownPipelineBuilder().UseEmphasisExtras().Build();

        public static string Convert(string source, CommonMarkSettings settings = null)
        {
            settings = settings ?? CommonMarkSettings.Default;
            Block document = ToBlock(Markdown.Parse(source ?? string.Empty, pipeline));
            var writer = new StringWriter();
            if (settings.OutputDelegate != null)
                settings.OutputDelegate(document, writer, settings);
            else
                new HtmlFormatter(writer, settings).WriteDocument(document);
            return writer.ToString();
        }

        static Block ToBlock(MD.Block source)
        {
            var block = new Block();
            if (source is MD.MarkdownDocument) block.Tag = BlockTag.Document;
            else if (source is MD.QuoteBlock) block.Tag = BlockTag.BlockQuote;
            else if (source is MD.ListItemBlock) block.Tag = BlockTag.ListItem;
            else if (source is MD.ListBlock) { block.Tag = BlockTag.List; block.ListData = new ListData { IsTight = !((MD.ListBlock)source).IsLoose }; }
            else if (source is MD.FencedCodeBlock) block.Tag = BlockTag.FencedCode;
            else if (source is MD.CodeBlock) block.Tag = BlockTag.IndentedCode;
            else if (source is MD.HtmlBlock) block.Tag = BlockTag.HtmlBlock;
            else if (source is MD.HeadingBlock)
            {
                var heading = (MD.HeadingBlock)source;
                block.Tag = heading.IsSetext ? BlockTag.SetextHeading : BlockTag.AtxHeading;
                block.Heading = new HeadingData(heading.Level);
            }
            else if (source is MD.ThematicBreakBlock) block.Tag = BlockTag.ThematicBreak;
            else if (source is MD.LinkReferenceDefinitionGroup || source is MD.LinkReferenceDefinition) block.Tag = BlockTag.ReferenceDefinition;
            else block.Tag = BlockTag.Paragraph;

            var leaf = source as MD.LeafBlock;
            if (leaf != null)
            {
                block.StringContent = new StringContent(leaf.Lines.ToString());
                if (leaf.Inline != null) block.InlineContent = ToInlines(leaf.Inline);
            }

            var container = source as MD.ContainerBlock;
            if (container != null && block.Tag != BlockTag.ReferenceDefinition)
            {
                Block last = null;
                foreach (var child in container)
                {
                    var converted = ToBlock(child);
                    if (last == null) block.FirstChild = converted; else last.NextSibling = converted;
                    last = converted;
                }
            }
            return block;
        }

        static Inline ToInlines(MDI.ContainerInline container)
        {
            Inline first = null, last = null;
            for (var source = container.FirstChild; source != null; source = source.NextSibling)
            {
                var inline = new Inline();
                if (source is MDI.LiteralInline) { inline.Tag = InlineTag.String; inline.LiteralContent = ((MDI.LiteralInline)source).Content.ToString(); }
                else if (source is MDI.CodeInline) { inline.Tag = InlineTag.Code; inline.LiteralContent = ((MDI.CodeInline)source).Content; }
                else if (source is MDI.HtmlInline) { inline.Tag = InlineTag.RawHtml; inline.LiteralContent = ((MDI.HtmlInline)source).Tag; }
                else if (source is MDI.LineBreakInline) inline.Tag = ((MDI.LineBreakInline)source).IsHard ? InlineTag.LineBreak : InlineTag.SoftBreak;
                else if (source is MDI.EmphasisInline)
                {
                    var emphasis = (MDI.EmphasisInline)source;
                    inline.Tag = emphasis.DelimiterChar == '~' ? InlineTag.Strikethrough : emphasis.DelimiterCount >= 2 ? InlineTag.Strong : InlineTag.Emphasis;
                }
                else if (source is MDI.LinkInline)
                {
                    var link = (MDI.LinkInline)source;
                    inline.Tag = link.IsImage ? InlineTag.Image : InlineTag.Link;
                    inline.TargetUrl = link.Url;
                    inline.LiteralContent = link.Title;
                }
                else if (source is MDI.AutolinkInline) { inline.Tag = InlineTag.Link; inline.TargetUrl = ((MDI.AutolinkInline)source).Url; inline.FirstChild = new Inline { Tag = InlineTag.String, LiteralContent = inline.TargetUrl }; }
                else { inline.Tag = InlineTag.String; inline.LiteralContent = source.ToString(); }

                if (source is MDI.ContainerInline)
                    inline.FirstChild = ToInlines((MDI.ContainerInline)source);

                if (last == null) first = inline; else last.NextSibling = inline;
                last = inline;
            }
            return first;
        }
    }
}

namespace CommonMark.Syntax
{
    public enum BlockTag { Document, BlockQuote, ListItem, List, FencedCode, IndentedCode, HtmlBlock, Paragraph, AtxHeading, SetextHeading, ThematicBreak, ReferenceDefinition }

    public enum InlineTag { String, SoftBreak, LineBreak, Code, RawHtml, Emphasis, Strong, Link, Image, Strikethrough, Placeholder }

    public class Block
    {
        public BlockTag Tag { get; set; }
        public Block FirstChild { get; set; }
        public Block NextSibling { get; set; }
        public Inline InlineContent { get; set; }
        public StringContent StringContent { get; set; }
        public ListData ListData { get; set; }
        public HeadingData Heading { get; set; }
    }

    public class Inline
    {
        public InlineTag Tag { get; set; }
        public string LiteralContent { get; set; }
        public string TargetUrl { get; set; }
        public Inline FirstChild { get; set; }
        public Inline NextSibling { get; set; }
    }

    public class ListData
    {
        public bool IsTight { get; set; }
    }

    public struct HeadingData
    {
        public HeadingData(int level) { Level = level; }
        public int Level { get; private set; }
    }

    public class StringContent
    {
        readonly string text;
        public StringContent(string text) { this.text = text ?? string.Empty; }
        public override string ToString() { return text; }
    }
}

namespace CommonMark.Formatters
{
    public class HtmlFormatter
    {
        readonly TextWriter target;

        public HtmlFormatter(TextWriter target, CommonMarkSettings settings)
        {
            this.target = target;
            Settings = settings ?? CommonMarkSettings.Default;
            RenderTightParagraphs = new Stack<bool>();
            RenderTightParagraphs.Push(false);
            RenderPlainTextInlines = new Stack<bool>();
            RenderPlainTextInlines.Push(false);
        }

        protected CommonMarkSettings Settings { get; private set; }
        protected Stack<bool> RenderTightParagraphs { get; private set; }
        protected Stack<bool> RenderPlainTextInlines { get; private set; }

        public void WriteDocument(Block document)
        {
            WriteBlockTree(document);
        }

        void WriteBlockTree(Block block)
        {
            bool hasChildren = block.FirstChild != null || block.InlineContent != null;
            bool ignoreChildNodes;
            WriteBlock(block, true, !hasChildren, out ignoreChildNodes);
            if (!hasChildren) return;
            if (!ignoreChildNodes)
            {
                for (var child = block.FirstChild; child != null; child = child.NextSibling) WriteBlockTree(child);
                for (var inline = block.InlineContent; inline != null; inline = inline.NextSibling) WriteInlineTree(inline);
            }
            WriteBlock(block, false, true, out ignoreChildNodes);
        }

        void WriteInlineTree(Inline inline)
        {
            bool hasChildren = inline.FirstChild != null;
            bool ignoreChildNodes;
            WriteInline(inline, true, !hasChildren, out ignoreChildNodes);
            if (!hasChildren) return;
            if (!ignoreChildNodes)
                for (var child = inline.FirstChild; child != null; child = child.NextSibling) WriteInlineTree(child);
            WriteInline(inline, false, true, out ignoreChildNodes);
        }

        // The plain HTML rendering, used when no OutputDelegate is set.
        protected virtual void WriteBlock(Block block, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;
            string tag = null;
            switch (block.Tag)
            {
                case BlockTag.Paragraph: if (RenderTightParagraphs.Peek()) return; tag = "p"; break;
                case BlockTag.BlockQuote: tag = "blockquote"; break;
                case BlockTag.ListItem: tag = "li"; break;
                // Every list is written as ul in this stub. CommonMark.NET writes ol, with a start
                // number, for ordered lists.
                case BlockTag.List: tag = "ul"; break;
                case BlockTag.AtxHeading:
                case BlockTag.SetextHeading: tag = "h" + block.Heading.Level; break;
                case BlockTag.FencedCode:
                case BlockTag.IndentedCode:
                    // The fence's info string is dropped here. CommonMark.NET adds a language
                    // class to the code tag for fenced code that names a language.
                    Write("<pre><code>" + WebUtility.HtmlEncode(block.StringContent.ToString()) + "</code></pre>");
                    WriteLine();
                    ignoreChildNodes = true;
                    return;
                case BlockTag.HtmlBlock: Write(block.StringContent); ignoreChildNodes = true; return;
                case BlockTag.ThematicBreak: WriteLine("<hr />"); return;
                default: return;
            }
            if (block.Tag == BlockTag.List && isOpening) RenderTightParagraphs.Push(block.ListData.IsTight);
            if (isOpening) Write("<" + tag + ">");
            if (isClosing) { WriteLine("</" + tag + ">"); if (block.Tag == BlockTag.List) RenderTightParagraphs.Pop(); }
        }

        protected virtual void WriteInline(Inline inline, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;
            string tag = null;
            switch (inline.Tag)
            {
                case InlineTag.String: Write(WebUtility.HtmlEncode(inline.LiteralContent)); return;
                case InlineTag.Code: Write("<code>" + WebUtility.HtmlEncode(inline.LiteralContent) + "</code>"); return;
                case InlineTag.RawHtml: Write(inline.LiteralContent); return;
                case InlineTag.LineBreak: WriteLine("<br />"); return;
                case InlineTag.SoftBreak: WriteLine(); return;
                case InlineTag.Emphasis: tag = "em"; break;
                case InlineTag.Strong: tag = "strong"; break;
                case InlineTag.Strikethrough: tag = "del"; break;
                case InlineTag.Link:
                    // The link title, which sits in LiteralContent, is not written. CommonMark.NET
                    // adds it as a title attribute when it is not empty.
                    if (isOpening) Write("<a href=\"" + WebUtility.HtmlEncode(Settings.UriResolver != null ? Settings.UriResolver(inline.TargetUrl) : inline.TargetUrl) + "\">");
                    if (isClosing) Write("</a>");
                    return;
                case InlineTag.Image:
                    // The children are skipped, so no alt text is written, and UriResolver is not
                    // applied. CommonMark.NET writes alt from the image's plain text and resolves
                    // the src through UriResolver, as it does for links.
                    if (isOpening) Write("<img src=\"" + WebUtility.HtmlEncode(inline.TargetUrl) + "\" />");
                    ignoreChildNodes = true;
                    return;
                default: return;
            }
            if (isOpening) Write("<" + tag + ">");
            if (isClosing) Write("</" + tag + ">");
        }

        protected void Write(string text) { if (text != null) target.Write(text); }
        protected void Write(StringContent content) { if (content != null) target.Write(content.ToString()); }
        protected void WriteLine() { target.WriteLine(); }
        protected void WriteLine(string text) { target.WriteLine(text); }
    }
}
