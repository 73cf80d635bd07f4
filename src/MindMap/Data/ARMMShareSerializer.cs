/*
 * Extends the format so that a file carries its own images. Node images are written as bare file
 * names, and after all nodes PostSerialize appends one base64 image_resource element per distinct
 * source file. The background image's bytes go inline in its own element. On load, each node's
 * image data is registered under its stored name in _embeddedImages. Each image_resource is then
 * saved to a fresh path, and every image registered under its name is repointed there, which works
 * because the writer puts resources after the nodes.
 */
using System.Collections.Generic;
using System.IO;
using System;
using Scripts.MindMap.Resources;
using Scripts.Utils;

namespace Scripts.MindMap.Data
{
    public class ARMMShareSerializer : ARMMSerializer
    {
        /// <summary>
        /// Source paths of node images met while writing. SerializeImageData fills it, and it is
        /// emptied once the resources are written.
        /// </summary>
        private readonly HashSet<string> _imagesToSave = new HashSet<string>();
        /// <summary>
        /// Written file name per full source path, distinct for sources that share a file name.
        /// </summary>
        private readonly Dictionary<string, string> _imageNames = new Dictionary<string, string>();
        /// <summary>
        /// Loaded image data grouped by the file name stored in the file, so one resource element
        /// can update every node that shares that image.
        /// </summary>
        private readonly Dictionary<string, List<EmbeddedImageData>> _embeddedImages = new Dictionary<string, List<EmbeddedImageData>>();
        
        public ARMMShareSerializer()
            : base()
        {
        }

        public override string SupportedFileExtension
        {
            get { return ".mindmapar"; }
        }

        public override FileFormat SupportedFileFormat
        {
            get { return FileFormat.MindMapARExtended; }
        }

        /// <summary>
        /// A URL takes precedence: an image that has one is written without a path, and its bytes
        /// are not queued.
        /// </summary>
        protected override void SerializeImageData(CroppedImageData imageData)
        {
            if (imageData == null)
            {
                return;
            }

            Writer.WriteStartElement(ImageElement);
            
            if (!string.IsNullOrEmpty(imageData.Url))
            {
                SerializeAttribute(UrlAttribute, imageData.Url);
            }
            else
            {
                // Only a file name, distinct per source path, is written; loading matches it against
                // the FilePath of the image_resource element, which is also a bare file name.
                SerializeAttribute(FilePathAttribute, GetImageName(imageData.FilePath));
                if (!_imagesToSave.Contains(imageData.FilePath))
                {
                    _imagesToSave.Add(imageData.FilePath);
                }
            }

            SerializeAttribute(CropXAttribute, imageData.CropX);
            SerializeAttribute(CropYAttribute, imageData.CropY);
            SerializeAttribute(CropWidthAttribute, imageData.CropWidth);
            SerializeAttribute(CropHeightAttribute, imageData.CropHeight);

            Writer.WriteEndElement();
        }

        /// <summary>
        /// If GetFileContent returns null, no background element is written at all, and loading
        /// then keeps the map's default background. SIZE holds the byte count, which loading checks
        /// for a positive value.
        /// </summary>
        protected override void SerializeBackgroundImage(EmbeddedImageData backgroundImageData)
        {
            byte[] data = FileUtils.GetFileContent(backgroundImageData.FilePath);
            if (data != null)
            {
                Writer.WriteStartElement(BackgroundImageElement);

                SerializeAttribute(SizeAttribute, data.Length);
                SerializeAttribute(FilePathAttribute, FileUtils.GetFileName(backgroundImageData.FilePath));
                Writer.WriteBase64(data, 0, data.Length);

                Writer.WriteEndElement();
            }
        }

        /// <summary>
        /// SIZE only gates the load; the element's base64 text is decoded in full. If the
        /// background manager returns an empty path, the map's background is left unchanged.
        /// </summary>
        protected override void DeserializeBackgroundImage(Map map)
        {
            int dataSize = DeserializeIntAttribute(SizeAttribute, -1);
            if (dataSize > 0)
            {
                string originalFilePath = DeserializeStringAttribute(FilePathAttribute);

                string data = Reader.ReadString();
                byte[] imageData = Convert.FromBase64String(data);
                string newFilePath = BackgroundImagesFileManager.AddNewImage(originalFilePath, imageData);

                if (string.IsNullOrEmpty(newFilePath))
                {
                    return;
                }

                map.BackgroundImage = new EmbeddedImageData { FilePath = newFilePath };
            }
        }

        public override void PostSerialize(Map map)
        {
            base.PostSerialize(map);
            SerializeImageResources();
        }

        /// <summary>
        /// Writes each queued file once, under the same name the node attributes use. Files whose
        /// content is null are skipped. Both collections are cleared so the next save starts fresh.
        /// </summary>
        private void SerializeImageResources()
        {
            foreach (string imageToSave in _imagesToSave)
            {
                byte[] data = FileUtils.GetFileContent(imageToSave);
                if (data != null)
                {
                    Writer.WriteStartElement(ElementImageResource);

                    SerializeAttribute(SizeAttribute, data.Length);
                    SerializeAttribute(FilePathAttribute, GetImageName(imageToSave));
                    Writer.WriteBase64(data, 0, data.Length);

                    Writer.WriteEndElement();
                }
            }

            _imagesToSave.Clear();
            _imageNames.Clear();
        }

        /// <summary>
        /// Maps a source path to the name written in the file, caching it so repeated calls agree.
        /// If a second path has the same base name, for example photo.png, it becomes photo_2.png,
        /// a third becomes photo_3.png, and so on until the name is unused.
        /// </summary>
        private string GetImageName(string filePath)
        {
            string name;
            if (_imageNames.TryGetValue(filePath, out name))
            {
                return name;
            }

            string baseName = FileUtils.GetFileName(filePath);
            name = baseName;
            for (int i = 2; _imageNames.ContainsValue(name); i++)
            {
                name = Path.GetFileNameWithoutExtension(baseName) + "_" + i + Path.GetExtension(baseName);
            }

            _imageNames[filePath] = name;
            return name;
        }

        protected override CroppedImageData ReadImageData()
        {
            // Captured first, because a self-closing image has no inline content to read.
            bool isEmpty = Reader.IsEmptyElement;

            var data = new CroppedImageData
            {
                Url = DeserializeStringAttribute(UrlAttribute),
                FilePath = DeserializeStringAttribute(FilePathAttribute),
                CropX = DeserializeFloatAttribute(CropXAttribute),
                CropY = DeserializeFloatAttribute(CropYAttribute),
                CropWidth = DeserializeFloatAttribute(CropWidthAttribute),
                CropHeight = DeserializeFloatAttribute(CropHeightAttribute),
            };

            // Registered before any path rewrite, so a later image_resource carrying the stored
            // name can still repoint it. Images given only by URL are not registered.
            if (!string.IsNullOrEmpty(data.FilePath))
            {
                List<EmbeddedImageData> nodeImaganesData;
                if (!_embeddedImages.TryGetValue(data.FilePath, out nodeImaganesData))
                {
                    nodeImaganesData = new List<EmbeddedImageData>();
                    _embeddedImages[data.FilePath] = nodeImaganesData;
                }

                nodeImaganesData.Add(data);

                if (isEmpty)
                {
                    return data;
                }

                int dataSize = DeserializeIntAttribute(SizeAttribute, -1);
                // An image element with a positive SIZE carries its bytes inline. They are saved
                // under a unique path right away, and the data is pointed there.
                if (dataSize > 0)
                {
                    var savePath = ResourceFileManager.BuildUniqueSavePath(FileUtils.GetFileName(data.FilePath));
                    SaveImageResource(savePath);

                    data.FilePath = savePath;
                }
            }

            return data;
        }

        /// <summary>
        /// Handles image_resource elements, which come after all nodes. A resource whose name
        /// matches no registered image is still saved to disk.
        /// </summary>
        protected override void ReadImageResource()
        {
            base.ReadImageResource();

            int dataSize = DeserializeIntAttribute(SizeAttribute, -1);
            string originalFilePath = DeserializeStringAttribute(FilePathAttribute);
            if (!string.IsNullOrEmpty(originalFilePath) && dataSize > 0)
            {
                string savePath = ResourceFileManager.BuildUniqueSavePath(FileUtils.GetFileName(originalFilePath));
                SaveImageResource(savePath);

                List<EmbeddedImageData> nodeImaganesData;
                if (_embeddedImages.TryGetValue(originalFilePath, out nodeImaganesData))
                {
                    nodeImaganesData.ForEach(data => { data.FilePath = savePath; });
                }
            }
        }

        /// <summary>
        /// Reader must be on an element whose text content is the base64 data; ReadString reads
        /// that content and moves past it.
        /// </summary>
        private void SaveImageResource(string filePath)
        {
            GC.Collect();
            string data = Reader.ReadString();
            byte[] imageData = Convert.FromBase64String(data);
            File.WriteAllBytes(filePath, imageData);
        }
    }
}
