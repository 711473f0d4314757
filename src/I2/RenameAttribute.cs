using UnityEngine;


namespace I2
{
	/// Decorate a property with "Rename" if you want it to be rendered with a different name in the inspector:
	public class RenameAttribute : PropertyAttribute
	{
		public readonly string Name;
		public readonly string Tooltip;
		public readonly int	   HorizSpace;
		public RenameAttribute(int hspace, string name, string tooltip = null) { Name = name; Tooltip = tooltip; HorizSpace = hspace; }
		/// <summary>
		/// Shorthand for no horizontal spacing; the tooltip stays null unless given.
		/// </summary>
		public RenameAttribute(string name, string tooltip = null) : this (0,name,tooltip) { }
	}
}
