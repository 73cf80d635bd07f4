/*
 * Builds an outline of a mind map as a Word .docx file. Serialize unpacks the docx template cached
 * in Awake into a cache folder, then overwrites its word/document.xml with a body written from
 * scratch. Each node enumerated from each root gives a title paragraph, then optional description,
 * hyperlink and tag paragraphs, then a blank spacer. All of these are indented according to the
 * node's depth. The whole folder is then zipped into the output stream, and jobData reports
 * progress, failure or completion along the way.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Scripts.Localization;
using Scripts.MindMap.Resources;
using Scripts.UI;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Writes the .docx outline format, driven by the FileFormat.Outline and ".docx" overrides
    /// below.
    /// </summary>
    public class OutlineMindMapSerializer : MindMapSerializerBase
    {
        /// <summary>
        /// WordprocessingML element names, kept with their "w:" prefix because the writer emits
        /// names literally rather than resolving namespaces.
        /// </summary>
        private const string ElementDocument = "w:document";

        private const string ElementBody = "w:body";

        private const string ElementParagraph = "w:p";

        private const string ElementRun = "w:r";

        private const string ElementText = "w:t";
        private const string ElementParagraphProperties = "w:pPr";
        private const string ElementParagraphStyle = "w:pStyle";

        private const string NodeCharType = "2";

        private const string HyperlinkCharType = "4";

        private const string TagCharType = "5";

        private const string DescriptionCharType = "3";

        /// <summary>
        /// Indentation amounts go into w:ind w:left, which WordprocessingML measures in twentieths
        /// of a point. A node at depth d is indented BasePdding + PaddingStep * d, and its detail
        /// paragraphs get SmallPadding more.
        /// </summary>
        private const int BasePdding = 216;

        private const int PaddingStep = 288;

        private const int SmallPadding = 144;

        /// <summary>
        /// Template package whose other parts are kept unchanged; only its document.xml is
        /// replaced.
        /// </summary>
        [SerializeField]
        private TextAsset _docxTemplate;

        /// <summary>
        /// Run font element, font name and fixed w:rsid* attribute values that are stamped on the
        /// generated paragraphs and runs. The depth-0 title uses a different rsid set from the
        /// other paragraphs.
        /// </summary>
        private const string ElementRunProperties = "w:rPr",
            ElementRunFonts = "w:rFonts",
            FontLucidaSansUnicode = "Lucida Sans Unicode",
            AttributeRsidrpr = "w:rsidRPr",
            Rsidrpr00844fd9 = "00844FD9",
            RsidR0000451c = "0000451C",
            RsidRDefault005f5890 = "005F5890",
            RsidP008107f6 = "008107F6",

            AttributeRsidr = "w:rsidR",
            AttributeRsidrdefault = "w:rsidRDefault",
            AttributeRsidp = "w:rsidP",
            Rsidr001114a5 = "001114A5",
            Rsidrdefault001114a5 = "001114A5",
            Rsidp001114a5 = "001114A5";


        /// <summary>
        /// Written as plain attributes on w:document because namespace handling is off, so these
        /// declarations are the only thing binding the prefixes used in the body. mc:Ignorable
        /// names prefixes that a reader of the markup-compatibility standard may skip, so each
        /// prefix listed there also needs its declaration here.
        /// </summary>
        private readonly Dictionary<string, string> _documentTagAttributes = new Dictionary<string, string>
        {
            {"mc:Ignorable", "w14 w15 w16se w16cid wp14"},
            {"xmlns:wps", "http://schemas.microsoft.com/office/word/2010/wordprocessingShape"},
            {"xmlns:wne", "http://schemas.microsoft.com/office/word/2006/wordml"},
            {"xmlns:wpi", "http://schemas.microsoft.com/office/word/2010/wordprocessingInk"},
            {"xmlns:wpg", "http://schemas.microsoft.com/office/word/2010/wordprocessingGroup"},
            {"xmlns:w16se", "http://schemas.microsoft.com/office/word/2015/wordml/symex"},
            {"xmlns:w16cid", "http://schemas.microsoft.com/office/word/2016/wordml/cid"},
            {"xmlns:w15", "http://schemas.microsoft.com/office/word/2012/wordml"},
            {"xmlns:w14", "http://schemas.microsoft.com/office/word/2010/wordml"},
            {"xmlns:w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"},
            {"xmlns:w10", "urn:schemas-microsoft-com:office:word"},
            {"xmlns:wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing"},
            {"xmlns:wp14", "http://schemas.microsoft.com/office/word/2010/wordprocessingDrawing"},
            {"xmlns:v", "urn:schemas-microsoft-com:vml"},
            {"xmlns:m", "http://schemas.openxmlformats.org/officeDocument/2006/math"},
            {"xmlns:r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"},
            {"xmlns:o", "urn:schemas-microsoft-com:office:office"},
            {"xmlns:am3d", "http://schemas.microsoft.com/office/drawing/2017/model3d"},
            {"xmlns:aink", "http://schemas.microsoft.com/office/drawing/2016/ink"},
            {"xmlns:mc", "http://schemas.openxmlformats.org/markup-compatibility/2006"},
            {"xmlns:cx8", "http://schemas.microsoft.com/office/drawing/2016/5/14/chartex"},
            {"xmlns:cx7", "http://schemas.microsoft.com/office/drawing/2016/5/13/chartex"},
            {"xmlns:cx6", "http://schemas.microsoft.com/office/drawing/2016/5/12/chartex"},
            {"xmlns:cx5", "http://schemas.microsoft.com/office/drawing/2016/5/11/chartex"},
            {"xmlns:cx4", "http://schemas.microsoft.com/office/drawing/2016/5/10/chartex"},
            {"xmlns:cx3", "http://schemas.microsoft.com/office/drawing/2016/5/9/chartex"},
            {"xmlns:cx2", "http://schemas.microsoft.com/office/drawing/2015/10/21/chartex"},
            {"xmlns:cx1", "http://schemas.microsoft.com/office/drawing/2015/9/8/chartex"},
            {"xmlns:cx", "http://schemas.microsoft.com/office/drawing/2014/chartex"},
            {"xmlns:wpc", "http://schemas.microsoft.com/office/word/2010/wordprocessingCanvas"}
        };

        /// <summary>
        /// Copy of the template bytes taken in Awake. Serialize reads from it, so Awake must have
        /// run before any export.
        /// </summary>
        private byte[] _docxTemplateBytes;

        public override string SupportedFileExtension => ".docx";
        public override FileFormat SupportedFileFormat => FileFormat.Outline;

        public override Map Deserialize(System.IO.Stream stream, MindMapResourceFileManager resourceFileManager,
            BackgroundImagesFileManager backgroundImagesFileManager)
        {
            return null;
        }

        public override string DeserializeMapName(System.IO.Stream stream)
        {
            return string.Empty;
        }

        public override bool IsValidFileExtension(string extension)
        {
            return false;
        }

        public override bool IsValidFileStructure(System.IO.Stream stream)
        {
            return false;
        }

        private void Awake()
        {
            _docxTemplateBytes = _docxTemplate.bytes;
        }

        /// <summary>
        /// Steps run in a fixed order: clear and unpack the template, check that document.xml
        /// exists, rewrite it, then zip the folder. Progress is set to 0.25 after unpacking and 0.6
        /// after writing. A missing document.xml sets IsFailed and returns before anything is
        /// written to the output stream.
        /// </summary>
        public override void Serialize(Map map, System.IO.Stream stream, JobData jobData)
        {
            // A fixed folder under the cache path, so two exports running at the same time would
            // share it.
            var unzippedFolder = FileUtils.GetCacheDataPath() + "/unzippedTemplate";
            var documentXmlPath = unzippedFolder + "/word/document.xml";

            // Removes any leftovers from an earlier export so that only the fresh template's files
            // end up in the new zip.
            if (System.IO.Directory.Exists(unzippedFolder))
                System.IO.Directory.Delete(unzippedFolder, true);
            System.IO.Directory.CreateDirectory(unzippedFolder);

            var zip = new FastZip();
            using (var zipStream = new System.IO.MemoryStream(_docxTemplateBytes))
            {
                // The final true makes FastZip the owner of the memory stream, and the false keeps
                // extracted files from taking the archive's timestamps. Every entry is accepted
                // and overwritten.
                zip.ExtractZip(zipStream, unzippedFolder, FastZip.Overwrite.Always,
                    _ => true, string.Empty, string.Empty, false, true);
            }

            jobData.Progress = 0.25f;

            // FileMode.Truncate below throws when the file does not exist, so a template without
            // word/document.xml is reported as a failed job here instead.
            if (!System.IO.File.Exists(documentXmlPath))
            {
                jobData.IsFailed = true;
                Debug.Log("Failed to find the template document");
                return;
            }

            // Truncate keeps the file but empties it, so the body written below fully replaces the
            // template's own document content.
            using (var fileStream = new System.IO.FileStream(documentXmlPath, System.IO.FileMode.Truncate))
            {
                // Namespace checks are off so the prefixed names below are written as given; the
                // writer begins with an XML declaration before the root element.
                using (var writer = new XmlTextWriter(fileStream, new UTF8Encoding(false)) { Namespaces = false })
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement(ElementDocument);
                    foreach (var kv in _documentTagAttributes)
                    {
                        writer.WriteAttributeString(kv.Key, kv.Value);
                    }

                    writer.WriteStartElement(ElementBody);
                    // Each root is enumerated to yield its tree leaves, and every leaf gets the
                    // same five writes in order. An empty map produces an empty w:body.
                    foreach (var leaf in map.NodesTree.RootNodes)
                    {
                        foreach (var node in leaf)
                        {
                            WriteNodeText(writer, node);
                            WriteNodeDescription(writer, node);
                            WriteNodeHyperlinks(writer, node);
                            WriteNodeTags(writer, node);
                            // Adds the blank paragraph that separates one node's block from the
                            // next.
                            WriteEmptyLine(writer);
                        }
                    }

                    // Closes w:body first, then w:document.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }

            jobData.Progress = 0.6f;

            // Recursively zips the unpacked folder, which now holds the rewritten document.xml,
            // into the caller's stream.
            zip.CreateZip(stream, unzippedFolder, true, string.Empty, string.Empty);
            jobData.IsFinished = true;
        }

        /// <summary>
        /// Writes the node's title paragraph. Depth 0 uses the Heading1 style with no list
        /// numbering or indent. Deeper nodes use the ListParagraph style, are bold, carry list
        /// numbering and are indented by depth.
        /// </summary>
        private static void WriteNodeText(XmlWriter writer, NodesTreeLeaf<Node> leaf)
        {
            writer.WriteStartElement(ElementParagraph);
            if (leaf.Depth == 0)
            {
                writer.WriteAttributeString(AttributeRsidr, RsidR0000451c);
                writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
                writer.WriteAttributeString(AttributeRsidrdefault, RsidRDefault005f5890);
                writer.WriteAttributeString(AttributeRsidp, RsidP008107f6);

                // The w:rPr inside w:pPr formats the paragraph mark, while the run further down
                // gets its own w:rPr.
                writer.WriteStartElement(ElementParagraphProperties);

                writer.WriteStartElement(ElementParagraphStyle);
                writer.WriteAttributeString("w:val", "Heading1");
                writer.WriteEndElement();

                writer.WriteStartElement(ElementRunProperties);
                WriteRunFonts(writer);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            else
            {
                writer.WriteAttributeString(AttributeRsidr, Rsidr001114a5);
                writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
                writer.WriteAttributeString(AttributeRsidrdefault, Rsidrdefault001114a5);
                writer.WriteAttributeString(AttributeRsidp, Rsidp001114a5);

                writer.WriteStartElement(ElementParagraphProperties);

                writer.WriteStartElement(ElementParagraphStyle);
                writer.WriteAttributeString("w:val", "ListParagraph");
                writer.WriteEndElement();

                writer.WriteStartElement(ElementRunProperties);
                WriteRunFonts(writer);
                writer.WriteStartElement("w:b");
                writer.WriteEndElement();
                writer.WriteEndElement();

                // w:numPr attaches the paragraph to a numbering definition by its numId, at list
                // level ilvl. Titles, descriptions, hyperlinks and tags use ids 2, 3, 4 and 5
                // respectively.
                writer.WriteStartElement("w:numPr");
                writer.WriteStartElement("w:ilvl");
                writer.WriteAttributeString("w:val", "0");
                writer.WriteEndElement();
                writer.WriteStartElement("w:numId");
                writer.WriteAttributeString("w:val", "2");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("w:ind");
                // For example, depth 1 gives 216 + 288 = 504 and depth 3 gives 216 + 864 = 1080.
                writer.WriteAttributeString("w:left", (BasePdding + PaddingStep * leaf.Depth).ToString());
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            writer.WriteStartElement(ElementRun);
            writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);

            writer.WriteStartElement(ElementRunProperties);
            WriteRunFonts(writer);
            // Repeats the bold choice on the run so the title text itself matches its paragraph
            // mark.
            if (leaf.Depth > 0)
            {
                writer.WriteStartElement("w:b");
                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            writer.WriteStartElement(ElementText);
            // WriteString escapes XML special characters in the node text.
            writer.WriteString(leaf.data.Text);
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Sets the complex-script, high-ANSI and ASCII font slots to the same font. Every
        /// paragraph mark and run in the body uses it.
        /// </summary>
        private static void WriteRunFonts(XmlWriter writer)
        {
            writer.WriteStartElement(ElementRunFonts);
            writer.WriteAttributeString("w:cs", FontLucidaSansUnicode);
            writer.WriteAttributeString("w:hAnsi", FontLucidaSansUnicode);
            writer.WriteAttributeString("w:ascii", FontLucidaSansUnicode);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the node's memo as a single numbered paragraph under numbering definition 3.
        /// Nothing is written when the memo is null or empty.
        /// </summary>
        private static void WriteNodeDescription(XmlWriter writer, NodesTreeLeaf<Node> leaf)
        {
            if (string.IsNullOrEmpty(leaf.data.Memo))
            {
                return;
            }

            writer.WriteStartElement(ElementParagraph);
            writer.WriteAttributeString(AttributeRsidr, Rsidr001114a5);
            writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
            writer.WriteAttributeString(AttributeRsidrdefault, Rsidrdefault001114a5);
            writer.WriteAttributeString(AttributeRsidp, RsidP008107f6);

            writer.WriteStartElement(ElementParagraphProperties);

            writer.WriteStartElement(ElementParagraphStyle);
            writer.WriteAttributeString("w:val", "ListParagraph");
            writer.WriteEndElement();

            writer.WriteStartElement(ElementRunProperties);
            WriteRunFonts(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("w:numPr");
            writer.WriteStartElement("w:ilvl");
            writer.WriteAttributeString("w:val", "0");
            writer.WriteEndElement();
            writer.WriteStartElement("w:numId");
            writer.WriteAttributeString("w:val", "3");
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("w:ind");
            // For example, a depth-2 memo gets 216 + 576 + 144 = 936, which is 144 more than its
            // title's 792.
            writer.WriteAttributeString("w:left", (BasePdding + PaddingStep * leaf.Depth + SmallPadding).ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteStartElement(ElementRun);
            writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
            writer.WriteStartElement(ElementRunProperties);
            WriteRunFonts(writer);
            writer.WriteEndElement();
            writer.WriteStartElement(ElementText);
            writer.WriteString(leaf.data.Memo);
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one numbered paragraph per hyperlink under numbering definition 4, with the same
        /// indent as descriptions. A null or empty list writes nothing.
        /// </summary>
        private static void WriteNodeHyperlinks(XmlWriter writer, NodesTreeLeaf<Node> leaf)
        {
            if (leaf.data.Hyperlinks == null || leaf.data.Hyperlinks.Count == 0)
            {
                return;
            }

            foreach (var hyperlink in leaf.data.Hyperlinks)
            {
                writer.WriteStartElement(ElementParagraph);
                writer.WriteAttributeString(AttributeRsidr, Rsidr001114a5);
                writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
                writer.WriteAttributeString(AttributeRsidrdefault, Rsidrdefault001114a5);
                writer.WriteAttributeString(AttributeRsidp, RsidP008107f6);

                writer.WriteStartElement(ElementParagraphProperties);

                writer.WriteStartElement(ElementParagraphStyle);
                writer.WriteAttributeString("w:val", "ListParagraph");
                writer.WriteEndElement();

                writer.WriteStartElement(ElementRunProperties);
                WriteRunFonts(writer);
                writer.WriteEndElement();

                writer.WriteStartElement("w:numPr");
                writer.WriteStartElement("w:ilvl");
                writer.WriteAttributeString("w:val", "0");
                writer.WriteEndElement();
                writer.WriteStartElement("w:numId");
                writer.WriteAttributeString("w:val", "4");
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("w:ind");
                writer.WriteAttributeString("w:left",
                    (BasePdding + PaddingStep * leaf.Depth + SmallPadding).ToString());
                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.WriteStartElement(ElementRun);
                writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
                writer.WriteStartElement(ElementRunProperties);
                WriteRunFonts(writer);
                writer.WriteEndElement();
                writer.WriteStartElement(ElementText);
                // The link is written as plain run text, not as a clickable w:hyperlink element.
                writer.WriteString(hyperlink);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Joins all of the node's tags into a single paragraph under numbering definition 5, with
        /// the description indent. A null or empty tag list writes nothing.
        /// </summary>
        private static void WriteNodeTags(XmlWriter writer, NodesTreeLeaf<Node> leaf)
        {
            if (leaf.data.Tags == null || leaf.data.Tags.Count == 0)
            {
                return;
            }

            var tagSb = new StringBuilder();
            foreach (var tag in leaf.data.Tags)
            {
                // A separator is added only after text already exists, so tags "a", "b", "c" give
                // "a; b; c". If the first tag is empty, no separator comes before the next one.
                if (tagSb.Length > 0)
                {
                    tagSb.Append("; ");
                }

                tagSb.Append(tag);
            }

            writer.WriteStartElement(ElementParagraph);
            writer.WriteAttributeString(AttributeRsidr, Rsidr001114a5);
            writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
            writer.WriteAttributeString(AttributeRsidrdefault, Rsidrdefault001114a5);
            writer.WriteAttributeString(AttributeRsidp, RsidP008107f6);

            writer.WriteStartElement(ElementParagraphProperties);

            writer.WriteStartElement(ElementParagraphStyle);
            writer.WriteAttributeString("w:val", "ListParagraph");
            writer.WriteEndElement();

            writer.WriteStartElement(ElementRunProperties);
            WriteRunFonts(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("w:numPr");
            writer.WriteStartElement("w:ilvl");
            writer.WriteAttributeString("w:val", "0");
            writer.WriteEndElement();
            writer.WriteStartElement("w:numId");
            writer.WriteAttributeString("w:val", "5");
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("w:ind");
            writer.WriteAttributeString("w:left", (BasePdding + PaddingStep * leaf.Depth + SmallPadding).ToString());
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteStartElement(ElementRun);
            writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
            writer.WriteStartElement(ElementRunProperties);
            WriteRunFonts(writer);
            writer.WriteEndElement();
            writer.WriteStartElement(ElementText);
            writer.WriteString(tagSb.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// A ListParagraph paragraph with only properties and no run, so it shows as a blank line.
        /// It has no numbering, so it adds no list marker.
        /// </summary>
        private void WriteEmptyLine(XmlWriter writer)
        {
            writer.WriteStartElement(ElementParagraph);
            writer.WriteAttributeString(AttributeRsidr, Rsidr001114a5);
            writer.WriteAttributeString(AttributeRsidrpr, Rsidrpr00844fd9);
            writer.WriteAttributeString(AttributeRsidrdefault, Rsidrdefault001114a5);
            writer.WriteAttributeString(AttributeRsidp, RsidP008107f6);

            writer.WriteStartElement(ElementParagraphProperties);

            writer.WriteStartElement(ElementParagraphStyle);
            writer.WriteAttributeString("w:val", "ListParagraph");
            writer.WriteEndElement();

            writer.WriteStartElement(ElementRunProperties);
            WriteRunFonts(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        public override void PostSerialize(Map map)
        {
        }
    }
}
