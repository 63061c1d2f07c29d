/*
 * Opens a fixed external web page when the button is clicked.
 */
using UnityEngine;

namespace TalroDor.ab
{
	public class OpenMoreGames : MonoBehaviour 
	{
		public void OnClicked()
		{
			Application.OpenURL ("http://u3d.as/9cs");
		}
	}
}
