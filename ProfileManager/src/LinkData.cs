/*
 * Plain container linking a parent Preset, also held by its Guid, to a child Preset.
 */
using System;
using WAFramework;

namespace ProfileManager
{
	public class LinkData
	{
        public Guid ParentId { get; set; }
		public Preset Parent { get; set; }
		
		public Preset Child { get; set; }

        public LinkData()
        {

        }
		
	}
}
