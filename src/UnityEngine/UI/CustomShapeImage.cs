namespace UnityEngine.UI
{
	/// <summary>
	/// An image whose own shape decides where a pointer hits it; isRaycasting keeps the last answer.
	/// </summary>
	public class CustomShapeImage : Image
	{
		protected bool isRaycasting;
	}
}
