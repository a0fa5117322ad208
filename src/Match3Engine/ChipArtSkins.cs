using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Alternative art of a chip (a jam jar or a bear, a star's look), one object per skin id.
	/// </summary>
	public class ChipArtSkins : MonoBehaviour
	{
		[SerializeField] private GameObject[] skins = new GameObject[0];

		/// <summary>
		/// Shows skin skinId. Alone it replaces the other skins; with additive it is shown over them. An id
		/// with no skin changes nothing.
		/// </summary>
		public void Initialize(int skinId, bool additive = false)
		{
			if (skinId < 0 || skinId >= skins.Length || skins[skinId] == null)
				return;
			for (int i = 0; i < skins.Length; i++)
			{
				if (skins[i] && (i == skinId || !additive))
					skins[i].SetActive(i == skinId);
			}
		}
	}//EndOfclass
}//EndOfnamespace
