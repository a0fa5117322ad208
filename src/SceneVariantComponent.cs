using UnityEngine;

/// <summary>
/// Shows the scene objects that fit the location bundles: the applied variant once they are applied,
/// the default one otherwise.
/// </summary>
public class SceneVariantComponent : MonoBehaviour
{
	public GameObject appliedVariant;

	public GameObject defaultVariant;

	public void UpdateSceneVariant()
	{
		bool applied = GameController.Instance.Locations.IsApplied;
		if (appliedVariant != null)
		{
			appliedVariant.SetActive(applied);
		}
		if (defaultVariant != null)
		{
			defaultVariant.SetActive(!applied);
		}
	}
}//EndOfclass
