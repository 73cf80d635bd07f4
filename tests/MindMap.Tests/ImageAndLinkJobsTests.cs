using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Player;
using Scripts;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Native;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MindMap.Tests
{
    /// <summary>Node images (web, gallery, camera, earlier imports), mobile data, favicons and web links, played through
    /// the scene with web content from a loopback server.</summary>
    public class ImageAndLinkJobsTests : SceneTest
    {
        /// <summary>
        /// Runs before every test, so each test starts with no purchases and no recorded activity
        /// calls, on a local network, so downloads are not held back by the mobile-data prompt.
        /// </summary>
        public ImageAndLinkJobsTests()
        {
            Android.BillingManager.Reset();
            Android.UnityPlayerActivity.Reset();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        [Fact]
        public void ImageFromUrlIsCroppedSavedWithTheMapAndShownAfterReopening()
        {
            // The server is disposed before the reopen below, so the image shown afterwards can
            // only come from the file saved with the map.
            using var server = new WebServer();
            server.Files["/picture.png"] = Picture(64, 32);
            var scene = StartApp();
            OpenNewMap(scene, "Images");
            var node = UnlockImageNodes(scene);

            OpenRadialMenu(scene);
            ClickRadialButton(scene, "node_radial_popup_image_node");
            WaitPopup<ImportNodeImagePopup>(scene);
            Click(scene.Find<ImportImagePopupView>(), "_urlImageButton");
            WaitPopup<InputNodeImageUrlPopup>(scene);
            EnterText(scene.Find<InputPopupView>(), server.Url + "picture.png");
            // Right after the URL is confirmed, the downloading popup is open; the crop popup
            // takes its place once the download finishes.
            Assert.IsType<DownloadingNodeImagePopup>(scene.PopupsManager.OpennedPopup);
            WaitPopup<CropNodeImagePopup>(scene);
            Click(scene.Find<CropImagePopupView>(), "_confirmButton");
            Frames(2);
            // The node is looked up again by its ID, and the check reads its image data from that
            // fresh lookup.
            node = scene.Get<MindMapLayoutManager>().GetNode(node.ID);
            Assert.Equal(server.Url + "picture.png", node.ImageData.Url);
            // The crop frame is the smallest square, centred: 200 of the 900 x 450 view the image fits in.
            Assert.Equal(new[] { 0.5f, 0.5f, 200f / 900f, 200f / 450f },
                new[] { node.ImageData.CropX, node.ImageData.CropY, node.ImageData.CropWidth, node.ImageData.CropHeight });

            // A load started without a callback still answers a second request for the same image.
            server.Files["/second.png"] = Picture(8, 8);
            var importer = scene.Get<ImportImageManager>();
            // The first load has no callback; the second, for the same URL, must still be
            // answered, which RunUntil waits for.
            importer.RequestUrlImageImport(server.Url + "second.png", null);
            ImportImageRequest second = null;
            importer.RequestUrlImageImport(server.Url + "second.png", request => second = request);
            RunUntil(() => second != null);

            // Escape leaves the map for the maps list, after which the app is started again and
            // the saved map is reopened.
            Input.QueueKeyDown(KeyCode.Escape);
            RunUntil(() => scene.MenusManager.CurrentMenu is MindMapsListMenu);
            server.Dispose();
            scene = StartApp(false);
            OpenListedMap(scene, "Images");
            node = UnityEngine.Object.FindObjectsOfType<NodeCore>(false).Single().Node;
            // GetFullPath normalises the stored path before the prefix check, so the image file
            // must lie under the app's mindmapresources folder.
            Assert.StartsWith(Path.Combine(Application.persistentDataPath, "mindmapresources"), Path.GetFullPath(node.ImageData.FilePath));
            // The saved file holds the downloaded bytes unchanged; only the crop values describe
            // the frame.
            Assert.Equal(Picture(64, 32), File.ReadAllBytes(node.ImageData.FilePath));
            var image = scene.Find<NodeImage>();
            // 64 x 32 cropped by 200/900 wide and 200/450 high gives about 14.2 x 14.2 pixels,
            // shown as 14 x 14.
            RunUntil(() => image.ImageRenderer.material.mainTexture is Texture2D texture && texture.width == 14 && texture.height == 14);
        }

        [Fact]
        public void ImagesFromTheGalleryAndTheCameraGoToTheCropPopup()
        {
            var scene = StartApp();
            OpenNewMap(scene, "Images");
            UnlockImageNodes(scene);

            OpenRadialMenu(scene);
            ClickRadialButton(scene, "node_radial_popup_image_node");
            WaitPopup<ImportNodeImagePopup>(scene);
            // PickFromGallery leaves the crop popup open for the 40 x 40 gallery picture.
            var galleryPath = PickFromGallery(scene);
            Click(scene.Find<CropImagePopupView>(), "_confirmButton");
            Frames(2);
            // Shown on the node: the smallest crop frame, 200 of 900, of the 40 x 40 picture.
            RunUntil(() => ShownImage() is Texture2D texture && texture.width == 9 && texture.height == 9);
            var resources = Path.Combine(Application.persistentDataPath, "mindmapresources");
            // Exactly one copy of the gallery file, by name, is stored anywhere under the
            // resources folder.
            Assert.Single(Directory.GetFiles(resources, Path.GetFileName(galleryPath), SearchOption.AllDirectories));

            // A node with an image: view it, edit, add a new one from the camera.
            OpenRadialMenu(scene);
            ClickRadialButton(scene, "node_radial_popup_image_node");
            WaitPopup<ViewImagePopup>(scene);
            Click(scene.Find<ViewImagePopupView>(), "_editButton");
            WaitPopup<EditNodeImagePopup>(scene);
            Click(scene.Find<EditNodeImagePopupView>(), "_addNewImageButton");
            WaitPopup<ImportNodeImagePopup>(scene);
            Click(scene.Find<ImportImagePopupView>(), "_makePhotoButton");
            // The capture request carries a folder and a file name; the test writes the photo
            // there as the device would and sends the photo callback.
            var capture = Android.UnityPlayerActivity.CallsTo("RequestImageCapture").Single().Args;
            var photoPath = Path.Combine((string)capture[0], capture[1] + ".jpg");
            File.WriteAllBytes(photoPath, Picture(30, 60));
            Android.UnityPlayer.UnitySendMessage(AndroidNativeCallbacks.GameObjectName, "OnMakePhoto", photoPath);
            WaitPopup<CropNodeImagePopup>(scene);
            // The crop preview holds the uncropped photo, 30 pixels wide.
            Assert.Equal(30, ((Texture2D)((RawImage)Field(scene.Find<CropImagePopupView>(), "_imagePreview")).texture).width);
            Click(scene.Find<CropImagePopupView>(), "_confirmButton");
            // 200 of the 450 x 900 view the 30 x 60 photo fits in.
            RunUntil(() => ShownImage() is Texture2D texture && texture.width == 13 && texture.height == 13);
        }

        [Fact]
        public void ImportedImagesAreOfferedAndAnImageIsViewedRecroppedAndDeleted()
        {
            var scene = StartApp();
            OpenNewMap(scene, "Images");
            var node = UnlockImageNodes(scene);
            OpenRadialMenu(scene);
            ClickRadialButton(scene, "node_radial_popup_image_node");
            WaitPopup<ImportNodeImagePopup>(scene);
            PickFromGallery(scene);
            Click(scene.Find<CropImagePopupView>(), "_confirmButton");
            // 40 times 200/900 is about 8.9, shown as 9 pixels wide.
            RunUntil(() => ShownImage() is Texture2D texture && texture.width == 9);

            // The image imported before is offered again; choosing it leads to the crop popup with the whole picture.
            OpenEditNodeImagePopup(scene);
            Click(scene.Find<EditNodeImagePopupView>(), "_addNewImageButton");
            WaitPopup<ImportNodeImagePopup>(scene);
            Click(scene.Find<ImportImagePopupView>(), "_importedImagesButton");
            WaitPopup<ImportedImagesPopup>(scene);
            // Only the one picture imported earlier is listed.
            var item = scene.Find<ImportedImagesPopupView>().GetComponentsInChildren<ImportedImageItem>(false).Single();
            Click(item, "_selectButton");
            WaitPopup<CropNodeImagePopup>(scene);
            // Choosing the listed image offers the whole 40-pixel picture for cropping, not the
            // cropped version.
            Assert.Equal(40, ((Texture2D)((RawImage)Field(scene.Find<CropImagePopupView>(), "_imagePreview")).texture).width);
            // Cancelling the crop leaves the node's image as it was.
            Click(scene.Find<CropImagePopupView>(), "_cancelButton");
            Frames(2);

            // View it: the whole picture.
            OpenRadialMenu(scene);
            ClickRadialButton(scene, "node_radial_popup_image_node");
            WaitPopup<ViewImagePopup>(scene);
            // The view popup shows the full picture, not the crop.
            Assert.Equal(40, ((RawImage)Field(scene.Find<ViewImagePopupView>(), "_image")).texture.width);
            scene.PopupsManager.OpennedPopup.View.Close();
            Frames(2);

            // Edit its crop: the frame starts at the saved size; the largest frame takes the whole picture.
            OpenEditNodeImagePopup(scene);
            Click(scene.Find<EditNodeImagePopupView>(), "_editCropButton");
            WaitPopup<CropNodeImagePopup>(scene);
            var slider = (Slider)Field(scene.Find<CropImagePopupView>(), "_cropSizeSlider");
            // The slider starts at its minimum, matching the smallest frame saved by the first
            // crop.
            Assert.Equal(slider.minValue, slider.value, 3);
            // At its maximum the frame spans the full width, so CropWidth becomes 1 and the whole
            // 40-pixel picture is shown.
            slider.value = slider.maxValue;
            Click(scene.Find<CropImagePopupView>(), "_confirmButton");
            node = scene.Get<MindMapLayoutManager>().GetNode(node.ID);
            Assert.Equal(1f, node.ImageData.CropWidth, 3);
            RunUntil(() => ShownImage() is Texture2D texture && texture.width == 40);

            // Delete it.
            OpenEditNodeImagePopup(scene);
            Click(scene.Find<EditNodeImagePopupView>(), "_deleteImageButton");
            Frames(2);
            // Deleting clears the node's image data, removes every NodeImage from the scene and
            // closes the popup.
            Assert.Null(scene.Get<MindMapLayoutManager>().GetNode(node.ID).ImageData);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<NodeImage>(false));
            Assert.Null(scene.PopupsManager.OpennedPopup);
        }

        [Fact]
        public void TwoNodesShowTheirOwnImagesAndDeletingOneKeepsTheOther()
        {
            // Writes a 40 x 40 and a 20 x 20 picture and builds an image element for each with an
            // uncropped frame, so each node's shown width equals its picture size.
            var images = new[] { 40, 20 }.Select(size =>
            {
                var path = Path.Combine(DataFolder, "picture" + size + ".png");
                File.WriteAllBytes(path, Picture(size, size));
                return "<image FILE_PATH=\"" + path + "\" CROP_X=\"0.5\" CROP_Y=\"0.5\" CROP_WIDTH=\"1\" CROP_HEIGHT=\"1\" />";
            }).ToArray();
            // The map nests node A under Root with an arrow from A to Root, to check that deleting
            // A's image leaves the arrow in place.
            var scene = StartAppWithMaps(("pictures.mindmapar", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"Pictures\">" +
                "<node ID=\"1\" TEXT=\"Root\">" + images[0] + "<node ID=\"2\" TEXT=\"A\">" + images[1] +
                "<arrowlink DESTINATION=\"1\" SOURCE=\"2\" ID=\"arrow1\" /></node></node></map>"));
            // The purchase is made before the map opens, so the image action goes straight to the
            // view popup.
            Android.BillingManager.MakePurchase("premium_features");
            OpenListedMap(scene, "Pictures");
            // Gives 0 when the named node shows no image, so a deleted image reads as width 0.
            Func<string, int> shownWidth = text => UnityEngine.Object.FindObjectsOfType<NodeImage>(false)
                .SingleOrDefault(i => i.GetComponentInParent<NodeCore>().Node.Text == text)?.ImageRenderer.material.mainTexture?.width ?? 0;
            RunUntil(() => shownWidth("Root") == 40 && shownWidth("A") == 20);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<ArrowView>(false));

            OpenRadialMenu(scene, "A");
            ClickRadialButton(scene, "node_radial_popup_image_node");
            WaitPopup<ViewImagePopup>(scene);
            Click(scene.Find<ViewImagePopupView>(), "_editButton");
            WaitPopup<EditNodeImagePopup>(scene);
            Click(scene.Find<EditNodeImagePopupView>(), "_deleteImageButton");
            Frames(2);
            Assert.Equal(0, shownWidth("A"));
            Assert.Equal(40, shownWidth("Root"));
            // The arrow from the node stays.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<ArrowView>(false));
        }

        [Fact]
        public void OnMobileDataUrlImagesWaitForTheUsersAnswer()
        {
            using var server = new WebServer();
            // Forces the app to ask before using mobile data.
            UserSaveDataManager.IsMobileDataRequestNeeded = true;
            var scene = StartApp();
            OpenNewMap(scene, "Images");
            // A map with a web image not downloaded yet (the server does not have it at first).
            var node = UnityEngine.Object.FindObjectsOfType<NodeCore>(false).Single().Node;
            // A half-width crop: later the 64 x 32 picture is shown as 32 x 32.
            var imageData = new CroppedImageData { Url = server.Url + "picture.png", CropX = 0.5f, CropY = 0.5f, CropWidth = 0.5f, CropHeight = 1f };
            scene.Get<MindMapCommander>().Execute(new EditNodeImageCommand(node, imageData));
            // The server has no picture yet and answers 404, so this waits until the failed load
            // is no longer pending.
            RunUntil(() => scene.Get<ImportImageManager>().PendingForLoadingUrlImagesCount == 0);
            Input.QueueKeyDown(KeyCode.Escape);
            RunUntil(() => scene.MenusManager.CurrentMenu is MindMapsListMenu);
            server.Files["/picture.png"] = Picture(64, 32);
            // Clears the requests so the check below counts only the fetches made after reopening.
            server.Requests.Clear();

            // Switching to carrier data makes the reopen show the mobile-data popup.
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            OpenListedMap(scene, "Images", false);
            WaitPopup<MobileDataPopup>(scene);
            // Thirty frames with no request show that the download waits for the user's answer.
            Frames(30);
            Assert.Empty(server.Requests);
            Click(scene.Find<YesNoCheckboxPopupView>(), "_yesButton");
            RunUntil(() => scene.MenusManager.CurrentMenu is EditMindMapMenu, 2000);
            RunUntil(() => ShownImage() is Texture2D texture && texture.width == 32 && texture.height == 32);
            // Exactly one request, for the picture, is made after the answer.
            Assert.Equal(new[] { "/picture.png" }, server.Requests);
            Assert.True(UserSaveDataManager.IsMobileDataAllowed);
        }

        [Fact]
        public void FaviconsComeFromThePageLinksOrTheSiteRootAndAreCached()
        {
            using var server = new WebServer();
            // Three pages: one links an icon file, one links a PNG icon, and one links none.
            server.Files["/ico.html"] = Encoding.UTF8.GetBytes("<html><head><link rel=\"icon\" href=\"/site.ico\"></head></html>");
            server.Files["/png.html"] = Encoding.UTF8.GetBytes("<html><head><link rel=\"icon\" type=\"image/png\" href=\"/icon.png\"></head></html>");
            server.Files["/plain.html"] = Encoding.UTF8.GetBytes("<html><head><title>No icon</title></head></html>");
            server.Files["/site.ico"] = Ico(32);
            server.Files["/icon.png"] = Picture(24, 24);
            // The site-root icon, fetched for a page with no icon link or whose linked icon fails.
            server.Files["/favicon.ico"] = Ico(16);
            server.Files["/bad.html"] = Encoding.UTF8.GetBytes("<html><head><link rel=\"icon\" href=\"/bad.ico\"></head></html>");
            server.Files["/bad.ico"] = new byte[] { 0, 0, 1, 0, 0, 0 };
            StartApp();

            Assert.Equal(32, ImportFavicon(server.Url + "ico.html").width);
            Assert.Equal(24, ImportFavicon(server.Url + "png.html").width);
            Assert.Equal(16, ImportFavicon(server.Url + "plain.html").width);
            // Each page is fetched before its icon; the plain page falls back to the root icon at
            // /favicon.ico.
            Assert.Equal(new[] { "/ico.html", "/site.ico", "/png.html", "/icon.png", "/plain.html", "/favicon.ico" }, server.Requests);
            // A linked icon that holds no image falls back to the site's root icon.
            Assert.Equal(16, ImportFavicon(server.Url + "bad.html").width);

            // The next request is answered from the cache at once; after a restart the icon comes from the disk cache.
            server.Requests.Clear();
            // No RunUntil: the cached icon is set during the component's set-up.
            var component = NewFaviconImportTest(server.Url + "ico.html");
            Assert.Equal(32, component.FaviconImage.texture.width);
            Assert.Empty(server.Requests);
            // After the restart the page is fetched again, but the icon is read from the disk
            // cache instead of the server.
            StartApp(false);
            Assert.Equal(32, ImportFavicon(server.Url + "ico.html").width);
            Assert.Equal(new[] { "/ico.html" }, server.Requests);
        }

        [Fact]
        public void AWebLinkShowsItsFaviconAndOpensFromTheNodesActionMenu()
        {
            using var server = new WebServer();
            server.Files["/page.html"] = Encoding.UTF8.GetBytes("<html><head><link rel=\"icon\" href=\"/site.ico\"></head></html>");
            server.Files["/site.ico"] = Ico(32);
            var scene = StartApp();
            OpenNewMap(scene, "Images");
            var node = UnityEngine.Object.FindObjectsOfType<NodeCore>(false).Single().Node;
            // The node is edited through a command with a changed clone holding the link.
            var linked = node.Clone();
            linked.Hyperlinks = new List<string> { server.Url + "page.html" };
            scene.Get<MindMapCommander>().Execute(new EditNodeCommand(node, linked));

            var menu = UnityEngine.Object.FindObjectsOfType<NodeActionMenu>(false).Single();
            var button = menu.GetComponentsInChildren<HyperlinkButton>(false).Single();
            // The link's button loads the page's favicon asynchronously.
            RunUntil(() => ((RawImage)Field(button, "_faviconImage")).texture != null);
            Assert.Equal(32, ((RawImage)Field(button, "_faviconImage")).texture.width);

            button.GetComponent<Button>().onClick.Invoke();
            // Clicking asks the activity to open the link's URL, passed as its only argument.
            Assert.Equal(new object[] { server.Url + "page.html" }, Android.UnityPlayerActivity.CallsTo("OpenUrl").Single().Args);
        }

        private static Texture ImportFavicon(string url)
        {
            // Polls frame by frame until the favicon texture is set, then returns it.
            var component = NewFaviconImportTest(url);
            RunUntil(() => component.FaviconImage.texture != null);
            return component.FaviconImage.texture;
        }

        /// <summary>The scene test component on its own object, its fields set before its Awake as the scene would.</summary>
        private static FaviconImportTest NewFaviconImportTest(string url)
        {
            // A component added to an inactive object does not run Awake until the object is
            // activated, so the fields below are set before Awake reads them.
            var gameObject = new GameObject("FaviconImportTest");
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<FaviconImportTest>();
            component.TestUrl = url;
            component.FaviconImage = new GameObject("Favicon").AddComponent<RawImage>();
            gameObject.SetActive(true);
            return component;
        }

        /// <summary>An icon file with one 32-bit image of the given size.</summary>
        private static byte[] Ico(int size)
        {
            // The image is a bitmap header of 40 bytes, then the pixels, then a one-bit-per-pixel
            // mask, as the icon format stores it.
            var image = new List<byte>();
            image.AddRange(BitConverter.GetBytes(40));
            image.AddRange(BitConverter.GetBytes(size));
            // The icon format gives the bitmap height doubled, counting the colour image and the
            // mask together.
            image.AddRange(BitConverter.GetBytes(size * 2));
            image.AddRange(BitConverter.GetBytes((short)1));
            image.AddRange(BitConverter.GetBytes((short)32));
            // The rest of the 40-byte header, left zero.
            image.AddRange(new byte[24]);
            for (var i = 0; i < size * size; i++)
            {
                // Four bytes per pixel at 32 bits, each pixel the same opaque colour.
                image.AddRange(new byte[] { 0, 128, 255, 255 });
            }
            // The mask, all zero, one bit per pixel.
            image.AddRange(new byte[size * size / 8]);
            // The icon directory header declares one image, followed by its entry giving width,
            // height and 32 bits per pixel.
            var file = new List<byte> { 0, 0, 1, 0, 1, 0, (byte)size, (byte)size, 0, 0, 1, 0, 32, 0 };
            // Then the image's byte length, and its offset: 22, the 6-byte header plus the 16-byte
            // entry.
            file.AddRange(BitConverter.GetBytes(image.Count));
            file.AddRange(BitConverter.GetBytes(22));
            file.AddRange(image);
            return file.ToArray();
        }

        /// <summary>
        /// Single throws unless exactly one node image is in the scene.
        /// </summary>
        private static Texture ShownImage()
        {
            return UnityEngine.Object.FindObjectsOfType<NodeImage>(false).Single().ImageRenderer.material.mainTexture;
        }

        private static void OpenEditNodeImagePopup(BuiltScene scene)
        {
            OpenRadialMenu(scene);
            ClickRadialButton(scene, "node_radial_popup_image_node");
            WaitPopup<ViewImagePopup>(scene);
            Click(scene.Find<ViewImagePopupView>(), "_editButton");
            WaitPopup<EditNodeImagePopup>(scene);
        }

        /// <summary>Tries the node image action unpaid (the premium packs popup opens, nothing changes), then buys.</summary>
        private static LayoutNode UnlockImageNodes(BuiltScene scene)
        {
            // Taps the node and tries the image action before buying; afterwards the node must
            // still have no image.
            var node = OpenRadialMenu(scene).Node;
            ClickRadialButton(scene, "node_radial_popup_image_node");
            WaitPopup<SinglePremiumPackPopup>(scene).View.Close();
            Frames(2);
            Assert.Null(node.ImageData);
            Assert.Null(scene.PopupsManager.OpennedPopup);
            Android.BillingManager.MakePurchase("premium_features");
            Frames(2);
            return node;
        }

        private static void EnterText(InputPopupView view, string text)
        {
            ((TMPro.TMP_InputField)Field(view, "_inputField")).text = text;
            Click(view, "_confirmButton");
        }

        private static NodeCore OpenRadialMenu(BuiltScene scene, string text = null)
        {
            // Takes the first node whose text matches, or the first node when no text is given.
            var core = UnityEngine.Object.FindObjectsOfType<NodeCore>(false).First(c => text == null || c.Node.Text == text);
            var camera = scene.Get<SceneComponents>().mindMapCamera;
            // Taps at the node's screen position as seen by the mind-map camera.
            Input.QueueTap(camera.WorldToScreenPoint(core.transform.position));
            WaitPopup<NodeRadialPopup>(scene);
            return core;
        }

        private static void ClickRadialButton(BuiltScene scene, string actionKey)
        {
            // Finds the button by its localised label, matched against each radial button's
            // tooltip text.
            var name = scene.Get<Scripts.Localization.LocalizationManager>()[actionKey];
            var view = scene.Find<DynamicRadialPopupView>();
            view.GetComponentsInChildren<RadialButton>(false).First(b => b.tooltipText.text == name).button.onClick.Invoke();
        }


        /// <summary>Waits for the popup and one more frame, as its view wires its buttons in Start.</summary>
        private static T WaitPopup<T>(BuiltScene scene) where T : class, IPopupController
        {
            RunUntil(() => scene.PopupsManager.OpennedPopup is T);
            Frames(1);
            return (T)scene.PopupsManager.OpennedPopup;
        }

        private sealed class WebServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public readonly List<string> Requests = new List<string>();
            public readonly string Url;

            public WebServer()
            {
                // Port 0 lets the system pick a free loopback port; the probe is stopped so the
                // HTTP listener can bind that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // A background thread serves requests, so it does not keep the test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContext throws once the listener is closed, which ends the thread.
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    var path = context.Request.Url.AbsolutePath;
                    // The serving thread appends under a lock while the test thread reads the
                    // list.
                    lock (Requests)
                    {
                        Requests.Add(path);
                    }
                    byte[] body;
                    // Known paths are served with a content type chosen from their extension; any
                    // other path answers 404, with no body.
                    if (Files.TryGetValue(path, out body))
                    {
                        context.Response.ContentType = path.EndsWith(".png") ? "image/png" : path.EndsWith(".ico") ? "image/x-icon" : "text/html";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    // Closing the response sends it; the loop then waits for the next request.
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                // Closing only while listening, so a second Dispose does nothing.
                if (_listener.IsListening)
                {
                    _listener.Close();
                }
            }
        }

        /// <summary>The import popup's gallery button; the device answers with a 40 x 40 picture; the crop popup follows.</summary>
        private static string PickFromGallery(BuiltScene scene)
        {
            Click(scene.Find<ImportImagePopupView>(), "_openGalleryButton");
            // The gallery request carries the path where the picked image is expected; the test
            // writes the picture there and sends the callback.
            var galleryPath = (string)Android.UnityPlayerActivity.CallsTo("SelectImageFromGallery").Single().Args[0];
            File.WriteAllBytes(galleryPath, Picture(40, 40));
            Android.UnityPlayer.UnitySendMessage(AndroidNativeCallbacks.GameObjectName, "OnImageFromGallery", galleryPath);
            WaitPopup<CropNodeImagePopup>(scene);
            return galleryPath;
        }

        private static byte[] Picture(int width, int height)
        {
            // Builds an RGBA picture and encodes it as PNG bytes.
            var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            var pixels = new Color32[width * height];
            for (var i = 0; i < pixels.Length; i++)
            {
                // Each row is red in its left half and blue in its right half: with width 40,
                // columns 0 to 19 are red.
                pixels[i] = i % width < width / 2 ? new Color32(200, 0, 0, 255) : new Color32(0, 0, 200, 255);
            }
            texture.SetPixels32(pixels);
            texture.Apply();
            return texture.EncodeToPNG();
        }

    }
}
