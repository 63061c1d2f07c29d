// Plain stand-in of Unity's UI text (UnityEngine.UI): prints each change of a text.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		string shown = "";

		public string text
		{
			get { return shown; }
			set
			{
				if (value != shown)
					Engine.Say ("text " + gameObject.name + " = " + value);
				shown = value;
			}
		}
	}
}
