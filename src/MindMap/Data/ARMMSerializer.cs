/*
 * Reads and writes mind maps as XML. A file holds a root map element with version, name and format
 * attributes, then a background_image element, then nested node elements. Each node's child
 * elements carry its font, edge, arrow links, link targets and image crop. Writing walks each
 * root's tree in enumeration order and uses each node's Depth to decide how many node elements to
 * close before opening the next, reporting progress through JobData. Reading scans the top-level
 * elements and hands each node element to ReadNode, which rebuilds the subtree by tracking the
 * innermost open node. Every attribute helper works on the shared Reader or Writer field, so an
 * entry method must set that field before any helper runs, and virtual hooks let a subclass change
 * image handling.
 */
using UnityEngine;
using Debug = Scripts.Utils.Log;
using System.IO;
using System.Xml;
using System;
using System.Diagnostics;
using System.Globalization;
using Scripts.MindMap.Resources;

namespace Scripts.MindMap.Data
{
public class ARMMSerializer : MindMapSerializerBase
{
    #region Xml Elements Attributes
    protected                     const    string           MapElement                         = "map";
    protected                     const    string           NodeElement                        = "node";
    protected                     const    string           EdgeElement                        = "edge";
    protected                     const    string           FontElement                        = "font";
    protected                     const    string           ArrowLinkElement                   = "arrowlink";
    protected                     const    string           ArrowTargetElement                 = "arrowtarget";
    protected                     const    string           LinktargetElement                  = "linktarget";
    protected                     const    string           ImageElement                       = "image";

    protected                     const    string           ColorAttribute                     = "COLOR";
    protected                     const    string           FoldedAttribute                    = "FOLDED";
    protected                     const    string           IdAttribute                        = "ID";
    protected                     const    string           LinkAttribute                      = "LINK";
    protected                     const    string           PositionAttribute                  = "POSITION";
    protected                     const    string           TextAttribute                      = "TEXT";
    protected                     const    string           VersionAttribute                   = "version";
    protected                     const    string           NameAttribute                      = "name";

    protected                     const    string           BoldAttribute                      = "BOLD";
    protected                     const    string           ItalicAttribute                    = "ITALIC";
    protected                     const    string           SizeAttribute                      = "SIZE";

    protected                     const    string           DestinationAttribute               = "DESTINATION";
    protected                     const    string           EndArrowAttribute                  = "ENDARROW";
    protected                     const    string           StartArrowAttribute                = "STARTARROW";
    protected                     const    string           SourceAttribute                    = "SOURCE";

    protected                     const    string           WorldTranslationAttribute          = "WORLD_TRANSLATION";
    protected                     const    string           HyperlinkAttribute                 = "HYPERLINK_TRANSLATION";
    protected                     const    string           IsBidirectionalAttribute           = "IS_BIDIRECTIONAL";
    protected                     const    string           ColorIdAttribute                   = "COLOR_ID";
    protected                     const    string           FilePathAttribute                  = "FILE_PATH";
    protected                     const    string           CropXAttribute                     = "CROP_X";
    protected                     const    string           CropYAttribute                     = "CROP_Y";
    protected                     const    string           CropWidthAttribute                 = "CROP_WIDTH";
    protected                     const    string           CropHeightAttribute                = "CROP_HEIGHT";
    protected                     const    string           FileFormatAttribute                = "format";
    protected                     const    string           MemoAttribute                      = "MEMO";
    protected                     const    string           CustomColorIdAttribute     = "CUSTOM_COLOR";
    protected                     const    string           ShoulChildrenInheritCustomColorAttribute     = "CHILDREN_INHERIT_CUSTOM_COLOR";

    protected                     const    string           RotationAttribute           = "ROTATION";
    protected                     const    string           RealLocalPositionAttribute = "REAL_LOCAL_POSITION";
    protected                     const    string           HasCustomPositionAttribute = "HAS_CUSTOM_POSITION";
    protected                     const    string           DesiredRelativePositionAttribute   = "DESIRED_POSITIONS";

    /// <summary>
    /// Font size used when a font element has no parseable SIZE attribute.
    /// </summary>
    protected                     const    int              DefaultFontSize                    = 12;

    /// <summary>
    /// Gives each hyperlink its own numbered attribute, hyperlinks_0, hyperlinks_1 and so on. The
    /// reader stops at the first index that is missing or empty, so the numbering has to stay
    /// contiguous.
    /// </summary>
    private                       const    string           MultipleHyperlinksAttributeFormat  = "hyperlinks_{0}";
    private                     const  string               ElementNodeTags                    = "nodeTags";
    private                       const    string           TagAttribute          = "Tags";
    protected                            const    string           ElementImageResource                            = "image_resource";
    protected                            const    string           UrlAttribute                            = "URL";
    private                       const    string           MindMapBackgroundElement                               = "mind_map_background";
    protected                            const    string           BackgroundAttribute                             = "background";
    protected                            const    string           BackgroundImageElement                          = "background_image";

    #endregion
    /// <summary>
    /// Every Deserialize*Attribute helper queries this reader at its current element.
    /// IsValidFileStructure, Deserialize and DeserializeMapName each replace it, so the helpers
    /// read from whichever stream was opened last.
    /// </summary>
    protected XmlReader Reader;
    /// <summary>
    /// Used by every SerializeAttribute overload. Serialize creates it and flushes it at the end
    /// without disposing it.
    /// </summary>
    protected XmlWriter Writer;

    protected MindMapResourceFileManager ResourceFileManager;

    protected Utils.JobData JobData;

    /// <summary>
    /// These two counts drive JobData.Progress while writing. The total is taken from the tree's
    /// ChildrenCount, and WriteMap resets both on each call.
    /// </summary>
    protected int NodesToSerializeCount;
    protected int SerializedNodesCount;

    protected Stream Stream;

    /// <summary>
    /// Set by Deserialize so the subclass's background-image loading can store decoded images.
    /// </summary>
    protected BackgroundImagesFileManager BackgroundImagesFileManager;

    public ARMMSerializer() : base() { }

    public override string SupportedFileExtension
    {
        get
        {
            return ".mindmapar";
        }
    }

    public override FileFormat SupportedFileFormat
    {
        get
        {
            return FileFormat.MindMapAR;
        }
    }

    /// <summary>
    /// The comparison is exact and case-sensitive, so ".MINDMAPAR" or a name without the leading
    /// dot is rejected.
    /// </summary>
    public override bool IsValidFileExtension(string extension)
    {
        return extension == SupportedFileExtension;
    }

    /// <summary>
    /// Checks the element layout without building a map. The first element must be map, only one
    /// map is allowed, and no element may open or close after map has closed. The format attribute
    /// is optional, but when present it must equal SupportedFileFormat. A subclass with a different
    /// format therefore rejects files stamped by this class, while both classes accept files with
    /// no format attribute.
    /// </summary>
    public override bool IsValidFileStructure(Stream stream)
    {
        Reader = XmlReader.Create(stream);

        bool mapOpenedFound = false;
        bool mapClosedFound = false;

        try
        {
            while (Reader.Read())
            {
                switch (Reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (Reader.Name)
                        {
                            case MapElement:
                                // A second map element makes the file invalid.
                                if (mapOpenedFound)
                                {
                                    return false;
                                }

                                // The -1 default covers a missing or non-numeric format attribute,
                                // and that case is accepted.
                                int fileFormat = DeserializeIntAttribute(FileFormatAttribute, -1);
                                if (fileFormat != -1 &&
                                    fileFormat != (int)SupportedFileFormat)
                                {
                                    return false;
                                }

                                mapOpenedFound = true;
                                break;

                            default:
                                // Any element that appears before map opens, or after map has
                                // closed, fails the check.
                                if (!mapOpenedFound)
                                {
                                    return false;
                                }

                                if (mapClosedFound)
                                {
                                    return false;
                                }

                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        switch (Reader.Name)
                        {
                            case MapElement:
                                if (!mapOpenedFound)
                                {
                                    return false;
                                }

                                mapClosedFound = true;
                                break;

                            default:
                                if (!mapOpenedFound || mapClosedFound)
                                {
                                    return false;
                                }

                                break;
                        }
                        break;
                }
            }
        }
        catch (XmlException)
        {
            return false;
        }

        // Malformed XML, such as an empty stream or a map that is never closed, is caught above.
        return mapOpenedFound && mapClosedFound;
    }

    /// <summary>
    /// Writes the whole map to the stream and then marks the job finished. The writer is only
    /// flushed, so the caller keeps the stream and has to close it. jobData must be non-null,
    /// because both Progress and IsFinished are set on it.
    /// </summary>
    public override void Serialize(Map map, Stream stream, Utils.JobData jobData)
    {
        JobData = jobData;

        XmlWriterSettings writerSettings = new XmlWriterSettings();
        // Indentation only changes layout; the reading loops pass over whitespace nodes without
        // effect.
        writerSettings.Indent = true;

        Writer = XmlWriter.Create(stream, writerSettings);

        WriteMap(map);

        Writer.Flush();

        JobData.IsFinished = true;
    }

    /// <summary>
    /// Called after every node is written but before map is closed, so anything a subclass writes
    /// here lands after the nodes. It does nothing in this class.
    /// </summary>
    public override void PostSerialize(Map map) { }

    /// <summary>
    /// Map attributes must be written before the first child element, because XmlWriter rejects
    /// attributes once element content has started. Inside map the order is background image, then
    /// nodes, then whatever PostSerialize adds.
    /// </summary>
    protected void WriteMap(Map map)
    {
        Writer.WriteStartElement(MapElement);

        SerializeAttribute(VersionAttribute, map.Version);
        SerializeAttribute(NameAttribute, map.Name);
        // The format is written as an integer, the form IsValidFileStructure compares against.
        SerializeAttribute(FileFormatAttribute, (int)SupportedFileFormat);

        // The base version dereferences the background image, so map.BackgroundImage must not be
        // null.
        SerializeBackgroundImage(map.BackgroundImage);

        NodesToSerializeCount = map.NodesTree.ChildrenCount;
        SerializedNodesCount = 0;

        foreach (NodesTreeLeaf<Node> nodeTreeLeaf in map.NodesTree.RootNodes)
        {
            WriteNodeLeaf(nodeTreeLeaf);
        }

        PostSerialize(map);

        Writer.WriteEndElement();
    }

    protected virtual void SerializeBackgroundImage(EmbeddedImageData backgroundImageData)
    {
        Writer.WriteStartElement(BackgroundImageElement);

        // The path is written exactly as stored; the base reader restores it unchanged.
        Writer.WriteAttributeString(FilePathAttribute, backgroundImageData.FilePath);

        Writer.WriteEndElement();
    }

    /// <summary>
    /// Emits one root's tree as nested node elements. Before a node is opened, every open element
    /// at its depth or deeper is closed. Example with depths 0, 1, 2, 1: open 0, open 1, open 2. At
    /// the second depth-1 node, depths 2 and 1 are closed (currentDepth drops to 0) and the node is
    /// opened. The final loop then closes depths 1 and 0, giving four closes for four opens.
    /// </summary>
    protected void WriteNodeLeaf(NodesTreeLeaf<Node> nodeTreeLeaf)
    {
        int currentDepth = 0;

        NodesTreeLeaf <Node> previousNode = null;
        
        foreach (var node in nodeTreeLeaf)
        {
            // The first node opens without closing anything.
            if (previousNode != null &&
                currentDepth >= node.Depth)
            {
                for (; currentDepth >= node.Depth; currentDepth--)
                {
                    WriteNodeClosing();
                }
            }

            currentDepth = node.Depth;
            previousNode = node;

            WriteNodeOpenning(node.data);

            SerializedNodesCount++;
            // Progress is a fraction from 0 to 1; for example, 3 of 12 nodes written gives 0.25.
            JobData.Progress = (float)SerializedNodesCount / (float)NodesToSerializeCount;
        }

        // Closes one element per level from the last node's depth down to 0, which is currentDepth
        // + 1 elements.
        for (; currentDepth >= 0; currentDepth--)
        {
            WriteNodeClosing();
        }
    }

    /// <summary>
    /// Writes a node's start tag, attributes and detail elements but leaves the element open, so
    /// WriteNodeLeaf can nest children inside it before WriteNodeClosing ends it. Every attribute
    /// has to come before SerializeFont writes the first child element.
    /// </summary>
    protected void WriteNodeOpenning(Node node)
    {
        Writer.WriteStartElement(NodeElement);

        SerializeAttribute(IdAttribute, node.Id);
        SerializeAttribute(TextAttribute, node.Text);
        SerializeAttribute(PositionAttribute, node.Position);
        SerializeAttribute(LinkAttribute, node.Link);
        SerializeAttribute(FoldedAttribute, node.IsFolded);
        SerializeMultipleHyperlinks(node);
        SerializeAttribute(ColorIdAttribute, node.ColorId);
        SerializeAttribute(MemoAttribute, node.Memo);
        SerializeAttribute(RotationAttribute, node.Rotation);
        SerializeAttribute(HasCustomPositionAttribute, node.HasCustomPosition);
        SerializeAttribute(DesiredRelativePositionAttribute, node.LocalLayoutPosition);

        SerializeTags(node);   

        // A CustomColorId of -1 means no custom color. The inherit flag is written only together
        // with a custom color, and reading defaults it to false when it is absent.
        if (node.CustomColorId != -1)
        {
            SerializeAttribute(CustomColorIdAttribute, node.CustomColorId);
            SerializeAttribute(ShoulChildrenInheritCustomColorAttribute, node.ShouldChildrenInheritCustomColor);
        }

        SerializeFont(node.Font);
        SerializeEdge(node.Edge);

        foreach (var link in node.ArrowLinks)
        {
            SerializeArrowLink(link);
        }

        foreach (var arrow in node.ArrowTargets)
        {
            SerializeArrowTarget(arrow);
        }

        foreach (var link in node.LinksTargets)
        {
            SerializeLinkTarget(link);
        }

        SerializeImageData(node.ImageData);
    }

    /// <summary>
    /// Stores the tag set as one ';'-joined attribute; for example, tags "work" and "urgent" become
    /// "work;urgent" in enumeration order. Nothing is written for an empty set. Reading splits on
    /// ';', so a tag that contains ';' comes back as several tags.
    /// </summary>
    private void SerializeTags(Node node)
    {
        if (node.Tags.Count > 0)
        {
            string tags = string.Empty; 
                foreach (var tag in node.Tags)
                {
                    if (string.IsNullOrEmpty(tags))
                    {
                        tags = tag;
                    }
                    else
                    {
                        tags = tags + ";" + tag;
                    }
                }

            SerializeAttribute(TagAttribute, tags);
        }
    }

    /// <summary>
    /// Numbers the hyperlinks in list order. An empty entry writes no attribute, because the string
    /// overload skips it.
    /// </summary>
    private void SerializeMultipleHyperlinks(Node node)
    {
        int indexer = 0;
        foreach (var hyperlink in node.Hyperlinks)
        {
         SerializeAttribute(string.Format(MultipleHyperlinksAttributeFormat, indexer++), hyperlink);   
        }
    }

    protected void WriteNodeClosing()
    {
        Writer.WriteEndElement();
    }
    
    /// <summary>
    /// Null entries in the node's lists are skipped here and in the two arrow writers below.
    /// </summary>
    protected void SerializeLinkTarget(LinkTarget linkTarget)
    {
        if (linkTarget != null)
        {
            Writer.WriteStartElement(LinktargetElement);
            SerializeAttribute(DestinationAttribute, linkTarget.destination);
            SerializeAttribute(SourceAttribute, linkTarget.source);
            Writer.WriteEndElement();
        }
    }

    protected void SerializeArrowLink(ArrowLink arrowLink)
    {
        if (arrowLink != null)
        {
            Writer.WriteStartElement(ArrowLinkElement);
            SerializeAttribute(DestinationAttribute, arrowLink.Destination);
            SerializeAttribute(SourceAttribute, arrowLink.Source);
            SerializeAttribute(IdAttribute, arrowLink.Id);
            // The bidirectional flag is written only when true; the reader defaults it to false.
            if (arrowLink.IsBidirectional)
            {
                SerializeAttribute(IsBidirectionalAttribute, arrowLink.IsBidirectional);
            }

            Writer.WriteEndElement();
        }
    }

    protected void SerializeArrowTarget(ArrowTarget arrowTarget)
    {
        if (arrowTarget != null)
        {
            Writer.WriteStartElement(ArrowTargetElement);
            SerializeAttribute(DestinationAttribute, arrowTarget.Destination);
            SerializeAttribute(SourceAttribute, arrowTarget.Source);
            SerializeAttribute(IdAttribute, arrowTarget.Id);
            if (arrowTarget.IsBidirectional)
            {
                SerializeAttribute(IsBidirectionalAttribute, arrowTarget.IsBidirectional);
            }

            Writer.WriteEndElement();
        }
    }

    /// <summary>
    /// An edge stores only its color, written as #RRGGBB.
    /// </summary>
    protected void SerializeEdge(Edge edge)
    {
        if (edge != null)
        {
            Writer.WriteStartElement(EdgeElement);
            SerializeAttribute(ColorAttribute, edge.color);
            Writer.WriteEndElement();
        }
    }

    protected void SerializeFont(Font font)
    {
        if (font != null)
        {
            Writer.WriteStartElement(FontElement);
            SerializeAttribute(BoldAttribute, font.isBold);
            SerializeAttribute(ItalicAttribute, font.isItalic);
            SerializeAttribute(SizeAttribute, font.size);
            Writer.WriteEndElement();
        }
    }

    /// <summary>
    /// The base version writes both the path and the URL as they are, with the crop values as
    /// invariant-culture floats.
    /// </summary>
    protected virtual void SerializeImageData(CroppedImageData imageData)
    {
        if (imageData == null)
        {
            return;
        }

        Writer.WriteStartElement(ImageElement);
        SerializeAttribute(FilePathAttribute, imageData.FilePath);
        SerializeAttribute(UrlAttribute, imageData.Url);
        SerializeAttribute(CropXAttribute, imageData.CropX);
        SerializeAttribute(CropYAttribute, imageData.CropY);
        SerializeAttribute(CropWidthAttribute, imageData.CropWidth);
        SerializeAttribute(CropHeightAttribute, imageData.CropHeight);

        Writer.WriteEndElement();
    }

    /// <summary>
    /// A null or empty string writes no attribute. DeserializeStringAttribute returns "" for a
    /// missing attribute, so both values come back as "".
    /// </summary>
    protected void SerializeAttribute(string name, string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        Writer.WriteAttributeString(name, value);
    }

    /// <summary>
    /// bool.ToString gives "True" or "False", which bool.TryParse reads back without regard to
    /// case.
    /// </summary>
    protected void SerializeAttribute(string name, bool value)
    {
        Writer.WriteAttributeString(name, value.ToString());
    }

    protected void SerializeAttribute(string name, Color value)
    {
        // R, G, B have to be in rage of 0 - 255 to convert to hexadecimal

        int R    = Mathf.RoundToInt(value.r * 255);
        int G    = Mathf.RoundToInt(value.g * 255);
        int B    = Mathf.RoundToInt(value.b * 255);
        
        // Alpha is not stored. For example, (1, 0.5, 0) gives 255, 128 and 0, because
        // Mathf.RoundToInt rounds 127.5 to the even 128, producing "#FF8000".
        string colorHexadecimal = string.Format("#{0:X2}{1:X2}{2:X2}", R, G, B);
        Writer.WriteAttributeString(name, colorHexadecimal);
    }

    protected void SerializeAttribute(string name, Int32 value)
    {
        Writer.WriteAttributeString(name, value.ToString());
    }

    /// <summary>
    /// The invariant culture keeps '.' as the decimal mark whatever the device locale is.
    /// </summary>
    protected void SerializeAttribute(string name, float value)
    {
        Writer.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Each component is rounded to at most two decimals; for example, (1.234, -0.5, 10) becomes
    /// "1.23;-0.5;10", so finer precision is lost on a round trip.
    /// </summary>
    protected void SerializeAttribute(string name, UnityEngine.Vector3 value)
    {
        string formatedTranslation = string.Format(CultureInfo.InvariantCulture, "{0:0.##};{1:0.##};{2:0.##}", value.x, value.y, value.z);
        Writer.WriteAttributeString(name, formatedTranslation);
    }

    /// <summary>
    /// Null writes no attribute; a present value uses the same two-decimal format as the
    /// non-nullable overload.
    /// </summary>
    protected void SerializeAttribute(string name, UnityEngine.Vector3? value)
    {
        if (!value.HasValue)
        {
            return;
        }

        string formatedTranslation = string.Format(CultureInfo.InvariantCulture, "{0:0.##};{1:0.##};{2:0.##}", value.Value.x, value.Value.y, value.Value.z);
        Writer.WriteAttributeString(name, formatedTranslation);
    }

    /// <summary>
    /// Builds a Map in one forward pass over the stream. It first stores the managers and the
    /// stream for the virtual hooks. It then skips comments and dispatches each element by its
    /// name. The format attribute is not checked here; only IsValidFileStructure compares it.
    /// </summary>
    public override Map Deserialize(Stream stream, MindMapResourceFileManager resourceFileManager, BackgroundImagesFileManager backgroundImagesFileManager)
    {
        BackgroundImagesFileManager = backgroundImagesFileManager;
        Stream = stream;
        ResourceFileManager = resourceFileManager;

        XmlReaderSettings settings = new XmlReaderSettings();
        settings.IgnoreComments = true;
        Reader = XmlReader.Create(stream, settings);

        Map map = new Map();

        while (Reader.Read())
        {
            XmlNodeType nType = Reader.NodeType;

            if (nType == XmlNodeType.Element)
            {
                switch (Reader.Name)
                {
                    case MapElement:
                        // Missing version or name attributes leave empty strings.
                        map.Version = DeserializeStringAttribute(VersionAttribute);
                        map.Name = DeserializeStringAttribute(NameAttribute);
                        break;

                    case BackgroundImageElement:
                        DeserializeBackgroundImage(map);
                        break;

                    case NodeElement:
                        // ReadNode consumes the whole subtree up to the node's closing tag, so
                        // nested node elements never reach this loop. Each node seen here becomes
                        // a root of the tree.
                        NodesTreeLeaf<Node> node = ReadNode();
                        map.NodesTree.AddChild(node);
                        break;
                    
                    // A nodeTags element is matched and ignored; tags come from the Tags attribute
                    // on each node.
                    case ElementNodeTags:
                        break;

                    case ElementImageResource:
                        // A hook for embedded image resources; it does nothing in this class.
                        ReadImageResource();
                        break;
                }
            }
        }

        return map;
    }

    /// <summary>
    /// The base version stores only the path; a missing attribute gives an empty path.
    /// </summary>
    protected virtual void DeserializeBackgroundImage(Map map)
    {
        var image = new EmbeddedImageData { FilePath = DeserializeStringAttribute(FilePathAttribute) };
        map.BackgroundImage = image;
    }

    protected virtual void ReadImageResource() { }

    /// <summary>
    /// Reads only the name, and only from the first element: if that element is not map, the result
    /// is empty. Any exception, malformed XML included, is logged and also yields an empty string.
    /// The shared Reader is replaced as a side effect.
    /// </summary>
    public override string DeserializeMapName(Stream stream)
    {
        try
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            Reader = XmlReader.Create(stream, settings);

            while (Reader.Read())
            {
                XmlNodeType nType = Reader.NodeType;

                if (nType == XmlNodeType.Element)
                {
                    switch (Reader.Name)
                    {
                        case MapElement:
                            return DeserializeStringAttribute(NameAttribute);

                        default:
                            return string.Empty;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Exception(ex);
        }

        return string.Empty;
    }

    /// <summary>
    /// Must be called with Reader on a node start element. currenLeaf is the innermost node still
    /// open. Detail elements for edge, font, arrows, link targets and images attach to it, a nested
    /// node becomes its child, and a node end tag moves currenLeaf up to its parent.
    /// </summary>
    protected NodesTreeLeaf<Node> ReadNode()
    {
        NodesTreeLeaf<Node> treeLeaf = new NodesTreeLeaf<Node>();
        treeLeaf.data = new Node();
        ReadNodeAttributes(treeLeaf.data);

        // A self-closing root has no end tag, so reading further would consume elements that
        // belong to the next top-level node.
        if (Reader.IsEmptyElement)
        {
            return treeLeaf;
        }

        NodesTreeLeaf<Node> currenLeaf = treeLeaf;
        while (currenLeaf != null && Reader.Read())
        {
            switch (Reader.NodeType)
            {
                case XmlNodeType.Element:
                    switch (Reader.Name)
                    {
                        case NodeElement:
                            Node node = new Node();
                            ReadNodeAttributes(node);
                            NodesTreeLeaf<Node> childLeaf = currenLeaf.AddChild(node);

                            // A self-closing child produces no EndElement, so it is added but not
                            // entered. Entering it would leave currenLeaf one level too deep for
                            // the rest of the subtree.
                            if (!Reader.IsEmptyElement)
                            {
                                currenLeaf = childLeaf;
                            }

                            break;

                        case EdgeElement:
                            // The writer puts detail elements before child nodes, so each one
                            // attaches to the node that owns it.
                            currenLeaf.data.Edge = ReadEdge();
                            break;

                        case FontElement:
                            currenLeaf.data.Font = ReadFont();
                            break;

                        case ArrowLinkElement:
                            currenLeaf.data.ArrowLinks.Add(ReadArrowLink());
                            break;

                        case LinktargetElement:
                            currenLeaf.data.LinksTargets.Add(ReadLinkTarget());
                            break;

                        case ArrowTargetElement:
                            currenLeaf.data.ArrowTargets.Add(ReadArrowTarget());
                            break;

                        case ImageElement:
                            currenLeaf.data.ImageData = ReadImageData();
                            break;
                    }
                    break;

                case XmlNodeType.EndElement:
                    switch (Reader.Name)
                    {
                        case NodeElement:
                            // At the root's end tag this steps to the root's parent. The loop
                            // stops when currenLeaf is null or the input ends.
                            currenLeaf = currenLeaf.parent;
                            break;
                    }
                    break;

                default:
                    break;
            }
        }

        return treeLeaf;
    }

    /// <summary>
    /// Reads every node attribute from the element Reader is on, without moving the reader. Absent
    /// values fall back to defaults: empty strings, false, 0 for ColorId, -1 (no custom color) for
    /// CustomColorId, and zero vectors for rotation and layout position.
    /// </summary>
    protected void ReadNodeAttributes(Node node)
    {
        node.IsFolded = DeserializeBoolAttribute(FoldedAttribute);
        node.Id = DeserializeStringAttribute(IdAttribute);
        node.Link = DeserializeStringAttribute(LinkAttribute);
        node.Position = DeserializeStringAttribute(PositionAttribute);
        node.Text = DeserializeStringAttribute(TextAttribute);

        DeserializeHyperlinks(node);

        node.ColorId = DeserializeIntAttribute(ColorIdAttribute);
        node.Memo = DeserializeStringAttribute(MemoAttribute);
        node.CustomColorId = DeserializeIntAttribute(CustomColorIdAttribute, -1);
        node.ShouldChildrenInheritCustomColor = DeserializeBoolAttribute(ShoulChildrenInheritCustomColorAttribute);
        node.Rotation = DeserializeVector3Attribute(RotationAttribute, UnityEngine.Vector3.zero);
        DeserializeVector3OrNullAttribute(RealLocalPositionAttribute);
        node.HasCustomPosition = DeserializeBoolAttribute(HasCustomPositionAttribute);
        node.LocalLayoutPosition = DeserializeVector3Attribute(DesiredRelativePositionAttribute, UnityEngine.Vector3.zero);

        DeserializeNodeTags(node);
    }

    /// <summary>
    /// Splits the ';'-joined attribute and merges the parts into the node's existing tag set
    /// through UnionWith.
    /// </summary>
    private void DeserializeNodeTags(Node node)
    {
        string tags = DeserializeStringAttribute(TagAttribute);
        if (!string.IsNullOrEmpty(tags))
        {
            var tagsStringArr = tags.Split(new char[] { ';' });
            node.Tags.UnionWith(tagsStringArr);
        }
    }

    /// <summary>
    /// Reads the single HYPERLINK_TRANSLATION attribute first, then hyperlinks_0, hyperlinks_1 and
    /// so on until one is missing or empty. For example, HYPERLINK_TRANSLATION="a",
    /// hyperlinks_0="b", hyperlinks_1="c" and no hyperlinks_2 give [a, b, c]. A node with only
    /// hyperlinks_1 loads no numbered links.
    /// </summary>
    private void DeserializeHyperlinks(Node node)
    {
        string hyperlink = DeserializeStringAttribute(HyperlinkAttribute);
        if (!string.IsNullOrEmpty(hyperlink))
        {
            node.Hyperlinks.Add(hyperlink);
        }

        int indexer = 0;
        hyperlink = DeserializeStringAttribute(string.Format(MultipleHyperlinksAttributeFormat, indexer));
        while (!string.IsNullOrEmpty(hyperlink))
        {
            node.Hyperlinks.Add(hyperlink);
            hyperlink = DeserializeStringAttribute(string.Format(MultipleHyperlinksAttributeFormat, ++indexer));
        }
    }

    /// <summary>
    /// Starts from a new Edge, so its default color survives when COLOR is missing or not seven
    /// characters long.
    /// </summary>
    protected Edge ReadEdge()
    {
        Edge edge = new Edge();
        edge.color = DeserializeColorAttribute(ColorAttribute, edge.color);

        return edge;
    }

    protected Font ReadFont()
    {
        // SIZE falls back to DefaultFontSize, 12, when it is missing or not an integer.
        return new Font
        {
            isBold = DeserializeBoolAttribute(BoldAttribute),
            isItalic = DeserializeBoolAttribute(ItalicAttribute),
            size = DeserializeIntAttribute(SizeAttribute, DefaultFontSize)
        };
    }

    protected ArrowLink ReadArrowLink()
    {
        return new ArrowLink
        {
            Destination = DeserializeStringAttribute(DestinationAttribute),
            Source = DeserializeStringAttribute(SourceAttribute),
            Id = DeserializeStringAttribute(IdAttribute),
            IsBidirectional = DeserializeBoolAttribute(IsBidirectionalAttribute)
        };
    }

    protected ArrowTarget ReadArrowTarget()
    {
        return new ArrowTarget
        {
            Destination = DeserializeStringAttribute(DestinationAttribute),
            Source = DeserializeStringAttribute(SourceAttribute),
            Id = DeserializeStringAttribute(IdAttribute),
            IsBidirectional = DeserializeBoolAttribute(IsBidirectionalAttribute)
        };
    }

    protected LinkTarget ReadLinkTarget()
    {
        return new LinkTarget
        {
            destination = DeserializeStringAttribute(DestinationAttribute),
            source = DeserializeStringAttribute(SourceAttribute)
        };
    }

    /// <summary>
    /// The base version keeps the image only if it has a URL or its file path exists on disk;
    /// otherwise the node gets no image. Loaded data always has ShouldAdjustSourceSize set.
    /// </summary>
    protected virtual CroppedImageData ReadImageData()
    {
        CroppedImageData data = new CroppedImageData();
        data.FilePath = DeserializeStringAttribute(FilePathAttribute);
        data.Url = DeserializeStringAttribute(UrlAttribute);
        data.CropX = DeserializeFloatAttribute(CropXAttribute);
        data.CropY = DeserializeFloatAttribute(CropYAttribute);
        data.CropWidth = DeserializeFloatAttribute(CropWidthAttribute);
        data.CropHeight = DeserializeFloatAttribute(CropHeightAttribute);
        data.ShouldAdjustSourceSize = true;

        return (!string.IsNullOrEmpty(data.Url) || (!string.IsNullOrEmpty(data.FilePath) && File.Exists(data.FilePath)))
            ? data : null;
    }

    /// <summary>
    /// A missing attribute comes back as null, which TryParse rejects, so the default is returned.
    /// </summary>
    protected float DeserializeFloatAttribute(string attribute, float defaultValue = 0)
    {
        string loadedValueString = Reader.GetAttribute(attribute);
        float loadedValue;
        return float.TryParse(loadedValueString, NumberStyles.Float, CultureInfo.InvariantCulture, out loadedValue) ? loadedValue : defaultValue;
    }

    /// <summary>
    /// Accepts only a 7-character "#RRGGBB"; the first character itself is not checked. A pair that
    /// fails to parse becomes 0. Alpha is 1, because only r, g and b are passed to the constructor.
    /// For example, "#FF8000" gives roughly (1, 0.502, 0).
    /// </summary>
    protected Color DeserializeColorAttribute(string attribute, Color defaultValue)
    {
        string colorHex = Reader.GetAttribute(attribute);
        Color deserializeColor = new Color(defaultValue.r, defaultValue.g, defaultValue.b);

        if (!string.IsNullOrEmpty(colorHex) &&
            colorHex.Length == 7)
        {
            int       R;
            int       G;
            int       B;
            
            int.TryParse(colorHex.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out R);
            int.TryParse(colorHex.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out G);
            int.TryParse(colorHex.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out B);

            deserializeColor.r = (float)R / 255.0f;
            deserializeColor.g = (float)G / 255.0f;
            deserializeColor.b = (float)B / 255.0f;
        }
        return deserializeColor;
    }

    protected bool DeserializeBoolAttribute(string attribute, bool defaultValue = false)
    {
        string loadedValueString = Reader.GetAttribute(attribute);
        bool loadedValue;
        return bool.TryParse(loadedValueString, out loadedValue) ? loadedValue : defaultValue;
    }

    /// <summary>
    /// Null and empty both map to defaultValue, so an explicitly empty attribute cannot be told
    /// apart from a missing one.
    /// </summary>
    protected string DeserializeStringAttribute(string attribute, string defaultValue = "")
    {
        string loadedValueString = Reader.GetAttribute(attribute);
        return string.IsNullOrEmpty(loadedValueString) ? defaultValue : loadedValueString;
    }

    protected int DeserializeIntAttribute(string attribute, int defaultValue = 0)
    {
        string loadedValueString = Reader.GetAttribute(attribute);
        int loadedValue;
        return int.TryParse(loadedValueString, out loadedValue) ? loadedValue : defaultValue;
    }

    /// <summary>
    /// Needs exactly three ';'-separated parts; any parse failure returns the whole default, not a
    /// partly filled vector. Components are parsed with the invariant culture, falling back to ','
    /// as the decimal mark for files written in a comma locale.
    /// </summary>
    protected UnityEngine.Vector3 DeserializeVector3Attribute(string attribute, UnityEngine.Vector3 defaultValue)
    {
        string deserializedString = Reader.GetAttribute(attribute);
        UnityEngine.Vector3 result;

        if (!string.IsNullOrEmpty(deserializedString))
        {
            string[] stringComponents = deserializedString.Split(new char[] { ';' });
            if (stringComponents.Length == 3)
            {
                if (!TryParseVectorComponent(stringComponents[0], out result.x) 
                    || !TryParseVectorComponent(stringComponents[1], out result.y) 
                    || !TryParseVectorComponent(stringComponents[2], out result.z))
                {
                    result = defaultValue;
                }
            }
            else
            {
                result = defaultValue;
            }
        }
        else
        {
            result = defaultValue;
        }

        return result;
    }

    /// <summary>
    /// Uses the same parsing rules as DeserializeVector3Attribute, but every failure, including a
    /// missing attribute, returns null instead of a default.
    /// </summary>
    protected UnityEngine.Vector3? DeserializeVector3OrNullAttribute(string attribute)
    {
        string deserializedString = Reader.GetAttribute(attribute);
        UnityEngine.Vector3 result;

        if (!string.IsNullOrEmpty(deserializedString))
        {
            string[] stringComponents = deserializedString.Split(new char[] { ';' });
            if (stringComponents.Length == 3)
            {
                if (!TryParseVectorComponent(stringComponents[0], out result.x)
                    || !TryParseVectorComponent(stringComponents[1], out result.y)
                    || !TryParseVectorComponent(stringComponents[2], out result.z))
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }

        return result;
    }

    /// <summary>
    /// For example, "1,5" fails the first parse, since NumberStyles.Float has no thousands
    /// separator, and then succeeds as 1.5 after the replace.
    /// </summary>
    private static bool TryParseVectorComponent(string value, out float result)
    {
        return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)
            || float.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
    }
}
}
