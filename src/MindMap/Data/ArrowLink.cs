/*
 * Holds one arrow between two nodes as Source and Destination strings, an Id and a bidirectional
 * flag. The copy constructors build a separate ArrowLink from an ArrowTarget or from another
 * ArrowLink.
 */
using UnityEngine;

namespace Scripts.MindMap.Data
{ 

[System.Serializable]
public class ArrowLink
{
    public string Destination;
    public string Id;
    public string Source;
    public bool   IsBidirectional;

    public ArrowLink() { }

    /// <summary>
    /// string.Copy throws on null, so the source's three strings must be set.
    /// </summary>
    public ArrowLink(ArrowTarget arrowTarget)
    {
        Destination = string.Copy(arrowTarget.Destination);
        Id = string.Copy(arrowTarget.Id);
        Source = string.Copy(arrowTarget.Source);
        IsBidirectional = arrowTarget.IsBidirectional;
    }

    public ArrowLink(ArrowLink arrowLink)
    {
        Destination = string.Copy(arrowLink.Destination);
        Id = string.Copy(arrowLink.Id);
        Source = string.Copy(arrowLink.Source);
        IsBidirectional = arrowLink.IsBidirectional;
    }
}
}
