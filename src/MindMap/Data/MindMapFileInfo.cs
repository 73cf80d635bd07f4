/*
 * Basic facts about a mind map file: path, name, last edit time.
 */
using System;

namespace Scripts.MindMap.Data
{
	public class MindMapFileInfo
	{
		public string FullPath;
		public string Name;
		public DateTime LastEditTime;
	}
}
