// Stand-in for NGUI, the UI toolkit: buttons, widget anchors and labels, as plain components.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button being pressed while its click handler runs.</summary>
	public static UIButton current;
}

public class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = (int)System.Math.Round(absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
}

public class UIWidget : UIRect { }

public class UISprite : UIWidget { }

public class UILabel : UIWidget
{
	public string text = string.Empty;
}
