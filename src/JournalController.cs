using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Match3Engine;

/// <summary>
/// The journal's historical photos, as the journal settings list them; the unlocked fragments are
/// kept in the save's progress.
/// </summary>
public class JournalController
{
	private List<HistoricalPhoto> _photos;

	public List<HistoricalPhoto> Photos
	{
		get
		{
			if (_photos == null)
			{
				var progress = StorageController.Instance.Progress;
				_photos = new List<HistoricalPhoto>();
				foreach (var info in ResourceManager.GetJournalSettings().historicalPhotos)
				{
					var photo = new HistoricalPhoto { Id = info.id };
					photo.fragments = Enumerable.Range(0, info.fragments).Select(i => new PhotoFragment { Id = i }).ToList();
					long frags;
					if (progress.HistoricalPhotos.TryGetValue(info.id, out frags))
						photo.ApplyProgress(frags);
					_photos.Add(photo);
				}
			}
			return _photos;
		}
	}

	/// <summary>
	/// A random locked fragment of the first photo not yet complete; null when every photo is.
	/// </summary>
	public PhotoFragment GetRandomPhotoFragment()
	{
		var photo = Photos.FirstOrDefault(p => !p.IsAllFragmentsUnlocked());
		return photo == null ? null : photo.GetRandomPhotoFragment();
	}

	/// <summary>
	/// Unlocks the fragment, marks the journal as having a new historical photo piece and saves.
	/// </summary>
	public void UnlockPhotoFragment(PhotoFragment fragment)
	{
		fragment.Unlocked = true;
		var photo = Photos.First(p => p.fragments.Contains(fragment));
		var progress = StorageController.Instance.Progress;
		long frags;
		progress.HistoricalPhotos.TryGetValue(photo.Id, out frags);
		progress.HistoricalPhotos[photo.Id] = frags | (1L << fragment.Id);
		progress.AddUInotificationFlags(UINotificationsFlags.NewHistoricalPhoto);
		StorageController.Instance.SaveAll();
	}
}
