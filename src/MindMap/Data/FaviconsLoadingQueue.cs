/*
 * Configures an image loading queue that handles only favicon requests. It uses one
 * FaviconImageRequestHandler backed by the ApplicationFileCache from ServiceLocator.
 */
using Scripts.Utils;

namespace Scripts.MindMap.Data
{
    public class FaviconsLoadingQueue : ImagesLoadingQueue
    {
        protected override void InitRequestHandlers()
        {
            ImageRequestHandlers = new ImageRequestHandlerBase[]
                                    {
                                        new FaviconImageRequestHandler(ServiceLocator.Resolve<ApplicationFileCache>())
                                    };
            // One shared factory is assigned to every handler; the handlers call
            // Factory.CreateFromTexture2D during Import, so it must be set before any import runs.
            ImportedImageDataFactory factory = new ImportedImageDataFactory();
            foreach (ImageRequestHandlerBase handler in ImageRequestHandlers)
            {
                handler.Factory = factory;
            }
        }
    }
}
