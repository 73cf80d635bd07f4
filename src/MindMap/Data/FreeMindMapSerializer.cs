/*
 * Reads and writes mind maps in the FreeMind XML format, where one map element wraps nested node
 * elements that carry font, edge, arrowlink and linktarget children. Serialize walks each root
 * subtree in order, turns the depth of each visited node into matching open and close tags, and
 * reports progress into the job data as it goes. Deserialize and IsValidFileStructure stream
 * through the XmlReader kept in the reader field, and the Deserialize* helpers read attributes
 * from whatever element that reader currently sits on. Missing or unparsable attributes fall back
 * to defaults instead of failing.
 */
using System;
using Scripts.Utils;
using System.IO;
using System.Xml;
using System.Globalization;
using Scripts.MindMap.Resources;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	/// <summary>
	/// FreeMind serializer and deserializer. For more details see: http://freemind.sourceforge.net/wiki/index.php/Main_Page#What_is_Mind_Mapping.3F
	/// </summary>
	public class FreeMindMapSerializer : MindMapSerializerBase
	{
		#region constants

		private const string MAP_ELEMENT = "map";
		private const string NODE_ELEMENT = "node";
		private const string EDGE_ELEMENT = "edge";
		private const string FONT_ELEMENT = "font";
		private const string ARROWLINK_ELEMENT = "arrowlink";
		private const string LINKTARGET_ELEMENT = "linktarget";

		private const string COLOR_ATTRIBUTE = "COLOR";
		private const string FOLDED_ATTRIBUTE = "FOLDED";
		private const string ID_ATTRIBUTE = "ID";
		private const string LINK_ATTRIBUTE = "LINK";
		private const string POSITION_ATTRIBUTE = "POSITION";
		private const string TEXT_ATTRIBUTE = "TEXT";
		private const string VERSION_ATTRIBUTE = "version";
		private const string BOLD_ATTRIBUTE = "BOLD";
		private const string ITALIC_ATTRIBUTE = "ITALIC";
		private const string SIZE_ATTRIBUTE = "SIZE";
		private const string DESTINATION_ATTRIBUTE = "DESTINATION";
		private const string SOURCE_ATTRIBUTE = "SOURCE";

		/// <summary>
		/// Used when a font element has no SIZE attribute that parses as an int.
		/// </summary>
		private const int DEFAULT_FONT_SIZE = 12;

		#endregion

		#region variables

		/// <summary>
		/// Shared with the Deserialize* helpers; IsValidFileStructure and Deserialize each replace
		/// it with a new reader over their own stream.
		/// </summary>
		private XmlReader reader;
		private XmlWriter writer;
		/// <summary>
		/// Set by Serialize so WriteNodeLeaf can update Progress without passing the job data down.
		/// </summary>
		private JobData _serializeJobData;
		private int _nodesSerializedCount;
		/// <summary>
		/// Denominator for progress, taken from the tree's ChildrenCount before writing starts.
		/// </summary>
		private int _totalNodesToSerialize;

		#endregion

		#region life cycle and properties

		public override string SupportedFileExtension
		{
			get { return ".mm"; }
		}

		public override FileFormat SupportedFileFormat
		{
			get { return FileFormat.FreeMind; }
		}

		public override bool IsValidFileExtension(string extension)
        {
			// Exact, case-sensitive comparison, so ".MM" is rejected.
			return extension == SupportedFileExtension;
        }

		/// <summary>
		/// The check passes only when the first element is map, no second map element appears,
		/// nothing follows the closing map tag, and that closing tag is reached.
		/// </summary>
		public override bool IsValidFileStructure(Stream stream)
		{
			reader = XmlReader.Create(stream);

			bool mapElementAlreadyExists = false;
			bool isMapElementClosed = false;

			try
			{
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
						{
							switch (reader.Name)
							{
								case MAP_ELEMENT:
								{
									// A nested or repeated map element makes the structure
									// invalid.
									if (mapElementAlreadyExists)
										return false;

									mapElementAlreadyExists = true;

									break;
								}

								default:
								{
									// Any element before the map opens, or after it closes, fails
									// the check.
									if (!mapElementAlreadyExists)
										return false;

									if (isMapElementClosed)
										return false;

									break;
								}
							}

							break;
						}

						case XmlNodeType.EndElement:
						{
							switch (reader.Name)
							{
								case MAP_ELEMENT:
								{
									if (!mapElementAlreadyExists)
										return false;

									isMapElementClosed = true;

									break;
								}

								default:
								{
									if (!mapElementAlreadyExists || isMapElementClosed)
										return false;

									break;
								}
							}

							break;
						}
					}
				}
			}
			catch (XmlException)
			{
				// Malformed XML, such as a map that is never closed or a second root element,
				// makes the reader throw, which also returns false.
				return false;
			}

			// A document that ends without a closed map element leaves one of these flags false.
			return mapElementAlreadyExists && isMapElementClosed;
		}

		#endregion

		#region public serialization / deserialization methods

		/// <summary>
		/// Serializes the given map. The format is <see cref="SupportedFileFormat"/>
		/// </summary>
		/// <param name="map">Map to serialize</param>
		/// <param name="stream">Stream where the data should be written</param>
		/// <param name="jobData">The job data variable. <see cref="JobData"/></param>
		public override void Serialize(Map map, Stream stream, JobData jobData)
		{
			_serializeJobData = jobData;

			var settings = new XmlWriterSettings { Indent = true };
			writer = XmlWriter.Create(stream, settings);

			WriteMap(map);

			// The writer is not closed here, so Flush pushes its buffered output into the stream
			// before the job is marked finished.
			writer.Flush();

			_serializeJobData.IsFinished = true;
		}

		public override void PostSerialize(Map map)
		{
		}

        private void WriteMap(Map map)
		{
			writer.WriteStartElement(MAP_ELEMENT);
			// The version string is written as given.
			writer.WriteAttributeString(VERSION_ATTRIBUTE, map.Version);

			_nodesSerializedCount = 0;
			_totalNodesToSerialize = map.NodesTree.ChildrenCount;

			foreach (var node in map.NodesTree.RootNodes)
			{
				WriteNodeLeaf(node);
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Turns the flat depth sequence from the enumeration into nesting: before opening a node,
		/// every open element at its depth or deeper is closed. For depths 0, 1, 2, 1 the writer
		/// opens 0, 1 and 2, then closes 2 and 1 before opening the second depth-1 node, and the
		/// final loop closes 1 and 0.
		/// </summary>
		private void WriteNodeLeaf(NodesTreeLeaf<Node> nodeTreeLeaf)
		{
			var currentDepth = 0;
			NodesTreeLeaf<Node> lastNode = null;
			foreach (var node in nodeTreeLeaf)
			{
				// The lastNode check keeps the first node from closing anything.
				if (lastNode != null && currentDepth >= node.Depth)
				{
					for (; currentDepth >= node.Depth; currentDepth--)
					{
						WriteNodeClosing();
					}
				}

				currentDepth = node.Depth;
				lastNode = node;

				// The element stays open so later, deeper nodes are written inside it.
				WriteNodeOpenning(node.data);

				_nodesSerializedCount++;
				// With 3 of 12 nodes written, Progress becomes 0.25.
				_serializeJobData.Progress = _nodesSerializedCount / (float)_totalNodesToSerialize;
			}

			//Close all unclosed nodes
			for (; currentDepth >= 0; currentDepth--)
			{
				// One close per level from the last depth down to zero, so open and close tags
				// balance when the first node has depth 0.
				WriteNodeClosing();
			}
		}

		private void WriteNodeOpenning(Node node)
		{
			writer.WriteStartElement(NODE_ELEMENT);
			// Null or empty strings are left out, so a node with no link gets no LINK attribute.
			SerializeAttribute(ID_ATTRIBUTE, node.Id);
			SerializeAttribute(TEXT_ATTRIBUTE, node.Text);
			SerializeAttribute(POSITION_ATTRIBUTE, node.Position);
			SerializeAttribute(LINK_ATTRIBUTE, node.Link);
			SerializeAttribute(FOLDED_ATTRIBUTE, node.IsFolded);

			SerializeFont(node.Font);
			SerializeEdge(node.Edge);

			foreach (var arrowLink in node.ArrowLinks)
			{
				SerializeArrowLink(arrowLink);
			}

			foreach (var linkTarget in node.LinksTargets)
			{
				SerializeLinkTarget(linkTarget);
			}
		}

		private void WriteNodeClosing()
		{
			writer.WriteEndElement();
		}

		private void SerializeLinkTarget(LinkTarget linkTarget)
		{
			if (linkTarget == null)
				return;

			writer.WriteStartElement(LINKTARGET_ELEMENT);
			SerializeAttribute(DESTINATION_ATTRIBUTE, linkTarget.destination);
			SerializeAttribute(SOURCE_ATTRIBUTE, linkTarget.source);
			writer.WriteEndElement();
		}

		private void SerializeArrowLink(ArrowLink arrowLink)
		{
			if (arrowLink == null)
				return;

			writer.WriteStartElement(ARROWLINK_ELEMENT);
			SerializeAttribute(DESTINATION_ATTRIBUTE, arrowLink.Destination);
			SerializeAttribute(ID_ATTRIBUTE, arrowLink.Id);
			writer.WriteEndElement();
		}

		private void SerializeEdge(Edge edge)
		{
			if (edge == null)
				return;

			writer.WriteStartElement(EDGE_ELEMENT);
			SerializeAttribute(COLOR_ATTRIBUTE, edge.color);
			writer.WriteEndElement();
		}

		private void SerializeFont(Font font)
		{
			if (font == null)
				return;

			writer.WriteStartElement(FONT_ELEMENT);
			SerializeAttribute(BOLD_ATTRIBUTE, font.isBold);
			SerializeAttribute(ITALIC_ATTRIBUTE, font.isItalic);
			SerializeAttribute(SIZE_ATTRIBUTE, font.size);
			writer.WriteEndElement();
		}

		private void SerializeAttribute(string name, string value)
		{
			// A missing attribute reads back as an empty string, so null and empty values both
			// round-trip as empty.
			if (!string.IsNullOrEmpty(value))
			{
				writer.WriteAttributeString(name, value);
			}
		}

		private void SerializeAttribute(string name, bool value)
		{
			// Writes "True" or "False"; bool.TryParse ignores case, so these read back correctly.
			writer.WriteAttributeString(name, value.ToString());
		}

		private void SerializeAttribute(string name, Color value)
		{
			// Each channel is scaled to 0–255 and written as two hex digits: r = 1, g = 0, b = 0.2
			// gives "#FF0033". Alpha is not written.
			var redHex = Mathf.RoundToInt(value.r * 255);
			var greenHex = Mathf.RoundToInt(value.g * 255);
			var blueHex = Mathf.RoundToInt(value.b * 255);
			var hexColor = $"#{redHex:X2}{greenHex:X2}{blueHex:X2}";

			writer.WriteAttributeString(name, hexColor);
		}

		private void SerializeAttribute(string name, int value)
		{
			writer.WriteAttributeString(name, value.ToString());
		}

		public override Map Deserialize(Stream stream, MindMapResourceFileManager resourceFileManager, BackgroundImagesFileManager backgroundImagesFileManager)
		{
			reader = XmlReader.Create(stream);

			var map = new Map();

			// Only element nodes matter here; each node element met at this level becomes a root
			// of the tree.
			while (reader.Read())
			{
				if (reader.NodeType != XmlNodeType.Element)
					continue;

				switch (reader.Name)
				{
					case MAP_ELEMENT:
					{
						// Read while the reader is still on the map element, since GetAttribute
						// reads the current element.
						map.Version = DeserializeStringAttribute(VERSION_ATTRIBUTE);
						break;
					}

					case NODE_ELEMENT:
					{
						// ReadNode consumes the whole subtree and stops on this node's end tag, so
						// the next Read continues with its next sibling.
						var rootNode = ReadNode();
						map.NodesTree.AddChild(rootNode);
						break;
					}
				}
			}

			return map;
		}



		public override string DeserializeMapName(Stream stream)
        {
			return string.Empty;
        }

		private NodesTreeLeaf<Node> ReadNode()
		{
			// nodeTreeLeaf is what is returned, while currentNode tracks the innermost node still
			// open as reading goes deeper.
			var nodeTreeLeaf = new NodesTreeLeaf<Node> { data = new Node() };
			var currentNode = nodeTreeLeaf;

			// Attributes must be read before any Read call moves the reader off this element.
			ReadNodeAttributes(currentNode.data);

			//Avoid trying to read children if this node if empty
			if (reader.IsEmptyElement)
				return nodeTreeLeaf;

			// Ends when the end tag of the top node moves currentNode to that leaf's parent, or
			// when the reader runs out of input.
			while (currentNode != null && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
					{
						switch (reader.Name)
						{
							case NODE_ELEMENT:
							{
								var node = new Node();
								ReadNodeAttributes(node);

								// An empty <node/> produces no end tag, so descending into it
								// would make the nodes that follow it its children.
								var nodeLeaf = currentNode.AddChild(node);

								//Avoid going deeper if this node if empty
								if (!reader.IsEmptyElement)
									currentNode = nodeLeaf;

								break;
							}

							case EDGE_ELEMENT:
							{
								// Edge, font and link elements belong to the innermost open node;
								// a second edge or font element replaces the first.
								currentNode.data.Edge = ReadEdge();
								break;
							}

							case FONT_ELEMENT:
							{
								currentNode.data.Font = ReadFont();
								break;
							}

							case ARROWLINK_ELEMENT:
							{
								currentNode.data.ArrowLinks.Add(ReadArrowLink());
								break;
							}

							case LINKTARGET_ELEMENT:
							{
								currentNode.data.LinksTargets.Add(ReadLinkTarget());
								break;
							}
						}

						break;
					}

					case XmlNodeType.EndElement:
					{
						switch (reader.Name)
						{
							case NODE_ELEMENT:
							{
								// Each node end tag moves up one level; end tags of edge, font and
								// link elements are ignored.
								currentNode = currentNode.parent;
								break;
							}
						}

						break;
					}
				}
			}

			return nodeTreeLeaf;
		}

		private void ReadNodeAttributes(Node node)
		{
			node.IsFolded = DeserializeBoolAttribute(FOLDED_ATTRIBUTE);
			node.Id = DeserializeStringAttribute(ID_ATTRIBUTE);
			node.Link = DeserializeStringAttribute(LINK_ATTRIBUTE);
			node.Position = DeserializeStringAttribute(POSITION_ATTRIBUTE);
			node.Text = DeserializeStringAttribute(TEXT_ATTRIBUTE);
		}

		private Edge ReadEdge()
		{
			var edge = new Edge();
			// The Edge's own initial colour is the fallback when COLOR is missing or not seven
			// characters long.
			edge.color = DeserializeColorAttribute(COLOR_ATTRIBUTE, edge.color);

			return edge;
		}

		private Font ReadFont()
		{
			var font = new Font
			{
				isBold = DeserializeBoolAttribute(BOLD_ATTRIBUTE),
				isItalic = DeserializeBoolAttribute(ITALIC_ATTRIBUTE),
				size = DeserializeIntAttribute(SIZE_ATTRIBUTE, DEFAULT_FONT_SIZE)
			};

			return font;
		}

		private ArrowLink ReadArrowLink()
		{
			return new ArrowLink
			{
				Destination = DeserializeStringAttribute(DESTINATION_ATTRIBUTE),
				Id = DeserializeStringAttribute(ID_ATTRIBUTE),
				Source = DeserializeStringAttribute(SOURCE_ATTRIBUTE)
			};
		}

		private LinkTarget ReadLinkTarget()
		{
			return new LinkTarget
			{
				destination = DeserializeStringAttribute(DESTINATION_ATTRIBUTE),
				source = DeserializeStringAttribute(SOURCE_ATTRIBUTE)
			};
		}

		#endregion

		#region deserialization helpers

		private Color DeserializeColorAttribute(string attribute, Color defaultValue)
		{
			var colorAttributeValue = reader.GetAttribute(attribute);
			// The three-argument constructor sets alpha to 1 whatever the default's alpha was.
			var color = new Color(defaultValue.r, defaultValue.g, defaultValue.b);

			// Color is in form '#RRGGBB'
			if (!string.IsNullOrEmpty(colorAttributeValue) && colorAttributeValue.Length == 7)
			{
				// "#FF0033" gives 255, 0 and 51, that is 1, 0 and 0.2; a pair that fails to parse
				// leaves that channel at 0.
				int.TryParse(colorAttributeValue.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var red);
				int.TryParse(colorAttributeValue.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var green);
				int.TryParse(colorAttributeValue.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var blue);

				color.r = red / 255.0f;
				color.g = green / 255.0f;
				color.b = blue / 255.0f;
			}

			return color;
		}

		private bool DeserializeBoolAttribute(string attribute, bool defaultValue = false)
		{
			var attributeValue = reader.GetAttribute(attribute);
			// A missing attribute gives null, which TryParse rejects, so the default is returned.
			return bool.TryParse(attributeValue, out var result) ? result : defaultValue;
		}

		private string DeserializeStringAttribute(string attribute, string defaultValue = "")
		{
			var attributeValue = reader.GetAttribute(attribute);
			return string.IsNullOrEmpty(attributeValue) ? defaultValue : attributeValue;
		}

		private int DeserializeIntAttribute(string attribute, int defaultValue = 0)
		{
			var attributeValue = reader.GetAttribute(attribute);
			// A value such as "12pt" fails to parse and yields the default.
			return int.TryParse(attributeValue, out var result) ? result : defaultValue;
		}
		#endregion
	}
}
