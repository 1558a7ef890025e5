// Stand-in for TextMesh Pro: its UI text component, which keeps its text and colour and draws nothing.
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		private string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
