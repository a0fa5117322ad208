/*
 * Plays the match-3 game's music and sound effects from one singleton component. LoadSouds fills a
 * dictionary that maps sound keys to clip arrays, using clips assigned in the inspector and clips
 * looked up by name in the "audioresources" asset bundle, with a Resources fallback.
 * LoadTilesSounds then adds clips named by each content item's TileAudioFXData. Shot and
 * ShotForced pick a random clip for a key and play it on the sfx source. A repeating coroutine
 * empties a short-lived buffer so that Shot plays each key at most once per window.
 */
namespace Match3Engine
{
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using UnityEngine;

	public class AudioAssistant : MonoSingleton<AudioAssistant>
	{
		public AudioSource music;
		public AudioSource sfx;

		public string menuMusicName;
		public string fieldMusicName;
		public AudioClip menuMusic;
		public AudioClip fieldMusic;
		public AudioClip[] coinsAdd;
		public AudioClip[] coinAdd;
		public AudioClip[] keysAdd;

		[Header("Tiles sounds")]
		public AudioClip[] swapSuccess;

		[SerializeField] private string _collectTilesClipName;
		[SerializeField] private string _collectEnergyClipName;
		[SerializeField] private string _tileFruitFallClipName;
		[SerializeField] private string _cantMoveClipName;

		[Header("Other sounds")]
		[SerializeField] private string _youWinClipName;
		[SerializeField] private string _youLoseClipName;
		[SerializeField] private string _levelCompleteClipName;
		[SerializeField] private string _tilesCollected;
		[SerializeField] private string _stepsOverClipName;
		[SerializeField] private string _match3FlyClipName;
		[SerializeField] private string _shuffleClipName;
		[SerializeField] private string _amazingClipName;
		[SerializeField] private string _transporterClipName;
		[SerializeField] private string _broomUseClipName;

		/// <summary>
		/// Keys are the fixed names added in LoadSouds plus the clip names taken from tile FX data.
		/// OnDisable empties it, so loading has to be repeated after the component is enabled
		/// again.
		/// </summary>
		Dictionary<string, AudioClip[]> data = new Dictionary<string, AudioClip[]>();
		/// <summary>
		/// Holds the keys that Shot has played since the buffer was last cleared, so several
		/// requests for one sound arriving together produce a single playback.
		/// </summary>
		List<string> mixBuffer = new List<string>();
		/// <summary>
		/// Seconds between buffer clears.
		/// </summary>
		float mixBufferClearDelay = 0.05f;

		/// <summary>
		/// Clearing first lets this run again without Add throwing on duplicate keys. It also drops
		/// any tile sounds, so LoadTilesSounds has to run after it. A bundle clip that is not found
		/// is stored as a one-element array holding null.
		/// </summary>
		public void LoadSouds()
		{
			data.Clear();

			data.Add("CoinsAdd", coinsAdd);
			data.Add("CoinAdd", coinAdd);
			// keysAdd needs at least one element, or this index throws.
			data.Add("GetCoin", new[] { keysAdd[0] });
			if (keysAdd.Length > 1) {
				data.Add("GetCoin2", new[] {keysAdd[1]});
			}
			data.Add("SwapSuccess", swapSuccess);
			data.Add("MatchFly", LoadAudioClipsFromBundles(_match3FlyClipName));

			data.Add("YouWin", LoadAudioClipsFromBundles(_youWinClipName));
			data.Add("YouLose", LoadAudioClipsFromBundles(_youLoseClipName));
			data.Add("Shuffle", LoadAudioClipsFromBundles(_shuffleClipName));
			data.Add("CantMove", LoadAudioClipsFromBundles(_cantMoveClipName));

			data.Add("tile_fruit_fall", LoadAudioClipsFromBundles(_tileFruitFallClipName));

			data.Add("amazing_pop", LoadAudioClipsFromBundles(_amazingClipName));
			data.Add("StepsOver", LoadAudioClipsFromBundles(_stepsOverClipName));
			data.Add("LevelComplete", LoadAudioClipsFromBundles(_levelCompleteClipName));
			data.Add("TilesCollected", LoadAudioClipsFromBundles(_tilesCollected));

			data.Add("CollectTiles", LoadAudioClipsFromBundles(_collectTilesClipName));
			data.Add("CollectEnergy", LoadAudioClipsFromBundles(_collectEnergyClipName));

			data.Add("TransporteMove", LoadAudioClipsFromBundles(_transporterClipName));

			data.Add("BroomUse", LoadAudioClipsFromBundles(_broomUseClipName));

			LoadAudioClips();
		}

		/// <summary>
		/// Nothing is cleared here. Names already in the dictionary are skipped, so items that
		/// share clip names, or repeated calls, do not throw.
		/// </summary>
		public void LoadTilesSounds()
		{
			var cItems = ContentAssistant.Instance.cItems;

			TileAudioFXData fxData;
			foreach (var cItem in cItems)
			{
				fxData = cItem.item.GetComponent<TileAudioFXData>();
				if (fxData)
					AddTileAudioFXSound(fxData);
			}
		}

		/// <summary>
		/// Each of the five clip names is loaded only once and also serves as the key passed to
		/// Shot. Empty names are skipped.
		/// </summary>
		private void AddTileAudioFXSound(TileAudioFXData fxData)
		{
			if (!string.IsNullOrEmpty(fxData.AppearClipName) && !data.ContainsKey(fxData.AppearClipName))
			{
				data.Add(fxData.AppearClipName, LoadAudioClipsFromBundles(fxData.AppearClipName));
			}

			if (!string.IsNullOrEmpty(fxData.ClickClipName) && !data.ContainsKey(fxData.ClickClipName))
			{
				data.Add(fxData.ClickClipName, AudioAssistant.Instance.LoadAudioClipsFromBundles(fxData.ClickClipName));
			}

			if (!string.IsNullOrEmpty(fxData.MatchClipName) && !data.ContainsKey(fxData.MatchClipName))
			{
				data.Add(fxData.MatchClipName, AudioAssistant.Instance.LoadAudioClipsFromBundles(fxData.MatchClipName));
			}

			if (!string.IsNullOrEmpty(fxData.MoveClipName) && !data.ContainsKey(fxData.MoveClipName))
			{
				data.Add(fxData.MoveClipName, AudioAssistant.Instance.LoadAudioClipsFromBundles(fxData.MoveClipName));
			}

			if (!string.IsNullOrEmpty(fxData.CrushClipName) && !data.ContainsKey(fxData.CrushClipName))
			{
				data.Add(fxData.CrushClipName, AudioAssistant.Instance.LoadAudioClipsFromBundles(fxData.CrushClipName));
			}
		}

		/// <summary>
		/// Starts the loop that clears the buffer. OnDisable stops every coroutine, including
		/// pending delayed shots and fades.
		/// </summary>
		void OnEnable()
		{
			StartCoroutine(MixBufferRoutine());
		}

		void OnDisable()
		{
			StopAllCoroutines();
			data.Clear();
		}

		/// <summary>
		/// Wrapping a single clip in an array lets every key share the random-pick path in Shot.
		/// </summary>
		private AudioClip[] LoadAudioClipsFromBundles(string clipName)
		{
			return new[] { LoadAudioClipFromBundle(clipName) };
		}

		private AudioClip[] LoadAudioClipsFromBundles(string[] clipNames)
		{
			var res = new AudioClip[clipNames.Length];
			for (var ind = 0; ind < clipNames.Length; ind++)
			{
				res[ind] = LoadAudioClipFromBundle(clipNames[ind]);
			}
			return res;
		}

		/// <summary>
		/// Tries the bundle first and then the Resources path "Audio/Match3/&lt;name&gt;". It
		/// returns null if neither one has the clip.
		/// </summary>
		public AudioClip LoadAudioClipFromBundle(string clipName)
		{
			var audioClip = AssetBundlesLoader.Instance.GetBundleAssetByName<AudioClip>("audioresources", clipName);
			if (audioClip == null)
				audioClip = ResourceManager.GetResource<AudioClip>(Path.Combine("Audio/Match3", clipName));

			return audioClip;
		}

		/// <summary>
		/// Only fills music clips left empty in the inspector, and only from the bundle.
		/// </summary>
		private void LoadAudioClips()
		{
			if (menuMusic == null)
				menuMusic = AssetBundlesLoader.Instance.GetBundleAssetByName<AudioClip>("audioresources", menuMusicName);

			if (fieldMusic == null)
				fieldMusic = AssetBundlesLoader.Instance.GetBundleAssetByName<AudioClip>("audioresources", fieldMusicName);
		}

		IEnumerator MixBufferRoutine()
		{
			while (true)
			{
				yield return new WaitForSeconds(mixBufferClearDelay);
				mixBuffer.Clear();
			}
		}

		public void StopMusic()
		{
			if (music.isPlaying)
				music.Stop();
		}

		/// <summary>
		/// A track name other than "Menu" or "Field" leaves the clip null. When music is muted the
		/// clip is still assigned and then paused, so SwitchMusic(true) can play it later.
		/// </summary>
		public void PlayMusic(string track)
		{
			AudioClip musicToPlay = null;

			switch (track)
			{
				case "Menu":
					musicToPlay = menuMusic;
					break;
				case "Field":
					musicToPlay = fieldMusic;
					break;
			}

			music.clip = musicToPlay;
			music.volume = 1f;
			music.Play();

			if (music.mute)
				music.Pause();
		}

		public void FadeMusic(float muteDuration, float muteSpeed = 0.5f, float unmuteSpeed = 0.5f)
		{
			if (music.mute)
				return;

			StartCoroutine(FadeMusicRoutine(muteDuration, muteSpeed, unmuteSpeed));
		}

		/// <summary>
		/// The volume drops by deltaTime/muteSpeed each frame. With muteSpeed 0.5, a volume of 1
		/// reaches 0 in about 0.5 seconds. The last step can overshoot, so the volume is set
		/// exactly at 0 and again at the saved level.
		/// </summary>
		IEnumerator FadeMusicRoutine(float muteDuration, float muteSpeed, float unmuteSpeed)
		{
			float musicVolume = music.volume;
			while (music.volume > 0)
			{
				music.volume -= Time.deltaTime / muteSpeed;
				yield return 0;
			}

			music.volume = 0f;
			yield return new WaitForSeconds(muteDuration);

			while (music.volume < musicVolume)
			{
				music.volume += Time.deltaTime / unmuteSpeed;
				yield return 0;
			}

			music.volume = musicVolume;
		}

		/// <summary>
		/// Unknown keys are ignored, and only logged in debug mode. Calling Shot("SwapSuccess")
		/// twice within one 0.05-second window plays it once. Random.Range with int arguments
		/// excludes the upper bound, so the index stays inside the array.
		/// </summary>
		public void Shot(string clip, float delay = 0f)
		{
			if (sfx.mute || string.IsNullOrEmpty(clip))
				return;

			if (ResourceManager.GetGeneralSettings().DebugMode && !data.ContainsKey(clip))
				Debug.LogErrorFormat("Clip do not preloaded from bundle: {0}", clip);

			if (data.ContainsKey(clip) && !mixBuffer.Contains(clip))
			{
				// Returns before marking the buffer, so an empty entry never blocks anything.
				if (data[clip].Length == 0) return;

				mixBuffer.Add(clip);
				if (delay > 0)
					PlayDelayed(data[clip][Random.Range(0, data[clip].Length)], delay);
				else
					sfx.PlayOneShot(data[clip][Random.Range(0, data[clip].Length)]);
			}
		}

		/// <summary>
		/// Skips the buffer check, so repeats are not merged, and always plays through the delayed
		/// coroutine.
		/// </summary>
		public void ShotForced(string clip, float delay)
		{
			if (sfx.mute)
				return;

			if (data.ContainsKey(clip))
			{
				if (data[clip].Length == 0) return;

				PlayDelayed(data[clip][Random.Range(0, data[clip].Length)], delay);
			}
		}

		void PlayDelayed(AudioClip clip, float delay)
		{
			StartCoroutine(PlayDelayedRoutine(clip, delay));
		}

		/// <summary>
		/// The clip plays after the delay unless the component is disabled first.
		/// </summary>
		IEnumerator PlayDelayedRoutine(AudioClip clip, float delay)
		{
			yield return new WaitForSeconds(delay);

			sfx.PlayOneShot(clip);
		}

		public void SwitchSound(bool enable)
		{
			sfx.mute = !enable;
		}

		public void SwitchMusic(bool enable)
		{
			music.mute = !enable;

			if (enable)
				music.Play();
			else
				music.Pause();
		}
	}
}
