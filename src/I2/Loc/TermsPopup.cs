/*
 * Empty PropertyAttribute used only as a marker: its presence on a field is the only information
 * it carries.
 */
using UnityEngine;

namespace I2.Loc
{
	public class TermsPopup : PropertyAttribute
	{
		public TermsPopup () { }
	}
}
