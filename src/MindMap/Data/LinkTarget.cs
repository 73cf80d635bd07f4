/*
 * Serializable link with destination and source strings, a copy constructor and a readable
 * ToString.
 */
using System;

namespace Scripts.MindMap.Data
{
	[Serializable]
	public class LinkTarget
	{
		public string destination;
		public string source;
		
		public LinkTarget()
		{
		}

		/// <summary>
		/// A null or empty field in the source stays null here, so an empty string is not carried
		/// over.
		/// </summary>
		public LinkTarget(LinkTarget linkTarget)
		{
			if (!string.IsNullOrEmpty(linkTarget.destination))
			{
				destination = string.Copy(linkTarget.destination);
			}
			if (!string.IsNullOrEmpty(linkTarget.source))
			{
				source = string.Copy(linkTarget.source);
			}
		}
		
		public override string ToString()
		{
			return $"destination: {destination} source: {source}";
		}
	}
}
