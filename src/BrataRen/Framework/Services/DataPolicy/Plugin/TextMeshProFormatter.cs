/*
 * Renders a parsed CommonMark document as TextMeshPro rich text by overriding HtmlFormatter's
 * block and inline writers. The base class calls these with isOpening and isClosing flags, and
 * both can be true for a node handled in one call. Quotes and code get a shaded margin box, list
 * items an indent, and headings a relative size increase. Lists push their tightness onto
 * RenderTightParagraphs, and the paragraphs inside read it to decide on extra newlines. The inline
 * writer emits bold, strike and link tags and writes literal text directly. When
 * RenderPlainTextInlines is set, it writes only text and drops formatting. Block and inline types
 * that are not handled throw CommonMarkException.
 */
using System;
using System.IO;
using CommonMark;
using CommonMark.Formatters;
using CommonMark.Syntax;

namespace BrataRen.Framework.Services.DataPolicy.Plugin
{
    /// <summary>
    /// Render CommonMark as TextMeshPro rich text
    /// </summary>
    public class TextMeshProFormatter : HtmlFormatter
    {
        /// <summary>
        /// The writer receives all output; the settings supply the UriResolver that the link
        /// rendering below uses.
        /// </summary>
        public TextMeshProFormatter(TextWriter target, CommonMarkSettings settings) : base(target, settings)
        {
        }

        protected override void WriteBlock(Block block, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            // By default, child nodes are rendered; only HTML blocks turn this off.
            ignoreChildNodes = false;

            switch (block.Tag)
            {
                // The document root writes nothing of its own; only its children produce output.
                case BlockTag.Document:
                    break;
                case BlockTag.Paragraph:
                    // Inside a tight list, paragraphs add no newlines, so the items sit on
                    // consecutive lines.
                    if (RenderTightParagraphs.Peek())
                    {
                        break;
                    }
                    if (isOpening)
                    {
                        // A loose paragraph starts with a newline and ends with a line break,
                        // which puts blank space around it.
                        Write("\n");
                    }
                    if (isClosing)
                    {
                        WriteLine();
                    }
                    break;
                case BlockTag.BlockQuote:
                case BlockTag.FencedCode:
                case BlockTag.IndentedCode:
                    if (isOpening)
                    {
                        // The box is a 5em margin with a grey highlight and black text. The
                        // matching closing tags are written when the block closes.
                        Write("\n<margin=5em><mark=#cecece><color=#000000>");
                        // Pushing false makes paragraphs inside a quote or code block loose, even
                        // within a tight list. The Pop on close restores the outer setting, so the
                        // push and the pop must stay paired.
                        RenderTightParagraphs.Push(false);
                    }
                    if (isClosing)
                    {
                        RenderTightParagraphs.Pop();
                        WriteLine("</color></mark></margin>\n");
                    }
                    break;
                case BlockTag.ListItem:
                    if (isOpening)
                    {
                        // Each list item is indented 15% and ends with a line break when it
                        // closes.
                        Write("<indent=15%>");
                    }
                    if (isClosing)
                    {
                        WriteLine("</indent>");
                    }
                    break;
                case BlockTag.List:
                    ListData data = block.ListData;
                    if (isOpening)
                    {
                        WriteLine();
                        // The list's own tightness stays on top of the stack while its items
                        // render. It is popped when the list closes, so nested lists each use
                        // their own setting.
                        RenderTightParagraphs.Push(data.IsTight);
                    }
                    if (isClosing)
                    {
                        WriteLine();
                        RenderTightParagraphs.Pop();
                    }
                    break;
                case BlockTag.AtxHeading:
                case BlockTag.SetextHeading:
                {
                    int    headingLevel = block.Heading.Level;
                    if (isOpening)
                    {
                        // The heading level becomes a relative size increase, e.g. a level-2
                        // heading opens with "<size=+2>".
                        Write("\n<size=+" + headingLevel + ">");
                    }
                    if (isClosing)
                    {
                        WriteLine("</size>");
                    }
                    break;
                }
                case BlockTag.HtmlBlock:
                    // HTML block content is written raw, so TextMeshPro tags inside it take
                    // effect. Its children are skipped because the content already includes them.
                    ignoreChildNodes = true;
                    Write(block.StringContent);
                    break;
                case BlockTag.ThematicBreak:
                // Thematic breaks and reference definitions produce no output.
                case BlockTag.ReferenceDefinition:
                    break;
                default:
                    throw new CommonMarkException("Block type " + block.Tag + " is not supported.", block);
            }

            // A block that skips its children must be opened and closed in the same call, because
            // no later closing call would follow for it.
            if (ignoreChildNodes && !isClosing)
            {
                throw new InvalidOperationException("Block of type " + block.Tag + " cannot contain child nodes.");
            }
        }
        
        protected override void WriteInline(Inline inline, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            // In plain-text mode, formatting nodes write nothing, and only their literal text
            // comes through.
            if (RenderPlainTextInlines.Peek())
            {
                switch (inline.Tag)
                {
                    case InlineTag.String:
                        Write(inline.LiteralContent);
                        break;
                    case InlineTag.Code:
                    case InlineTag.RawHtml:
                        // The noparse tags stop TextMeshPro from reading angle brackets in code or
                        // raw HTML as rich-text tags.
                        Write("<noparse>");
                        Write(inline.LiteralContent);
                        Write("</noparse>");
                        break;
                    case InlineTag.LineBreak:
                    case InlineTag.SoftBreak:
                        WriteLine();
                        break;
                    case InlineTag.Emphasis:
                    case InlineTag.Strong:
                    case InlineTag.Link:
                    case InlineTag.Image:
                    case InlineTag.Strikethrough:
                    case InlineTag.Placeholder:
                        // These containers write no markup of their own, but their children still
                        // render as plain text.
                        break;
                    default:
                        throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);

                }

                ignoreChildNodes = false;
                return;
            }
            
            switch (inline.Tag)
            {
                case InlineTag.String:
                    // A string node is a leaf: its literal text is all of its content.
                    ignoreChildNodes = true;
                    Write(inline.LiteralContent);
                    break;
                case InlineTag.LineBreak:
                case InlineTag.SoftBreak:
                    ignoreChildNodes = true;
                    WriteLine();
                    break;
                case InlineTag.Code:
                    ignoreChildNodes = true;
                    // Inline code gets the same boxed style as code blocks, on its own lines.
                    Write("\n<margin=5em><mark=#cecece><color=#000000>");
                    Write(inline.LiteralContent);
                    WriteLine("</color></mark></margin>\n");
                    break;
                case InlineTag.RawHtml:
                    ignoreChildNodes = true;
                    // Outside plain-text mode, raw HTML is written as it is, so TextMeshPro tags
                    // embedded in the markdown are applied.
                    Write(inline.LiteralContent);
                    break;
                case InlineTag.Link:
                    ignoreChildNodes = false;
                    // As per Spec 6.5, we include both the URL and the title as part of the link
                    if (isOpening)
                    {
                        // Example: [Policy](legalAds) becomes
                        // <color=#1078FC><b><link="legalAds">Policy</link></b></color>. The link
                        // text comes from the child nodes, which are rendered between the opening
                        // and closing calls.
                        Write("<color=#1078FC><b><link=\"");
                        //@GMK-127: The underline is undesired.
                        var uriResolver = Settings.UriResolver;
                        // When a resolver is set, it rewrites the target before it becomes the
                        // link ID.
                        if (uriResolver != null)
                        {
                            Write(uriResolver.Invoke(inline.TargetUrl));
                        }
                        else
                        {
                            Write(inline.TargetUrl);
                        }

                        Write("\">");
                    }
                    if (isClosing)
                    {
                        Write("</link></b></color>");
                    }
                    
                    break;
                case InlineTag.Image:
                    //@GMK-144: Images tend not to work well with the render.
                    ignoreChildNodes = false;
                    break;
                case InlineTag.Strong:
                    ignoreChildNodes = false;
                    if (isOpening)
                    {
                        Write("<b>");
                    }
                    if (isClosing)
                    {
                        Write("</b>");
                    }
                    break;
                case InlineTag.Emphasis:
                    // Emphasis adds no tag, so its text renders unstyled.
                    ignoreChildNodes = false;
                    break;
                case InlineTag.Strikethrough:
                    ignoreChildNodes = false;
                    if (isOpening)
                    {
                        Write("<s>");
                    }
                    if (isClosing)
                    {
                        Write("</s>");
                    }
                    break;
                case InlineTag.Placeholder:
                    // Placeholders add no markup; only their children are written.
                    ignoreChildNodes = false;
                    break;
                default:
                    throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);
            }
        }
    }
}
