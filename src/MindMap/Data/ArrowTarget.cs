/*
 * Serializable record of one arrow, holding its destination, source, id and a bidirectional flag.
 * It can be built empty, from an ArrowLink, or as a copy of another ArrowTarget.
 */
using System;

namespace Scripts.MindMap.Data
{
    [Serializable]
    public class ArrowTarget
    {
        public string Destination;
        public string Id;
        public string Source;
        public bool IsBidirectional;

        public ArrowTarget()
        {
        }

        /// <summary>
        /// Both copy constructors need non-null Destination, Id and Source in their argument,
        /// because string.Copy throws ArgumentNullException on null.
        /// </summary>
        public ArrowTarget(ArrowLink arrowLink)
        {
            Destination = string.Copy(arrowLink.Destination);
            Id = string.Copy(arrowLink.Id);
            Source = string.Copy(arrowLink.Source);
            IsBidirectional = arrowLink.IsBidirectional;
        }

        public ArrowTarget(ArrowTarget arrowTarget)
        {
            Destination = string.Copy(arrowTarget.Destination);
            Id = string.Copy(arrowTarget.Id);
            Source = string.Copy(arrowTarget.Source);
            IsBidirectional = arrowTarget.IsBidirectional;
        }

        public override string ToString()
        {
            return string.Format("id: {0} destination: {1} source: {2}", Id, Destination, Source);
        }
    }
}
