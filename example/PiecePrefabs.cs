// The host's board pieces: the prefabs of the chips, abilities and substrates a level can place, as the editor's prefabs hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Match3Engine;
using Match3Engine.Abilities;
using Match3Engine.Core;
using Match3Engine.Core.Ability;
using Spine.Unity;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
	/// <summary>
	/// Registers every board piece the host can place, and must run after the content list and
	/// pools exist, because each new prefab is appended to the content list it holds.
	/// </summary>
	public static class PiecePrefabs
	{
		/// <summary>
		/// Instance fields of any visibility; the loops add DeclaredOnly and walk each base type in
		/// turn, since GetFields on a derived type does not return the private fields of its bases.
		/// </summary>
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// The clips of the pieces' animations, with their lengths in seconds.
		/// </summary>
		static readonly (string name, float length)[] Clips =
		{
			("Appear", 0.3f), ("Idle", 0.5f), ("Destroy", 0.4f), ("Destroy_Bomb_R0", 0.4f), ("Fly_Bomb_Rocket", 0.3f), ("Destroy_Bomb_Rocket", 0.3f),
			("FadeIn", 0.2f), ("FadeOut", 0.3f), ("Defeat", 0.3f), ("Hide", 0.3f), ("Move", 0.3f), ("PortalIn", 0.2f), ("PortalOut", 0.2f),
			("Damage", 0.3f), ("Locked", 0.2f), ("Tap", 0.2f), ("Bell_toll", 0.3f), ("ChipTapSquash", 0.2f), ("Hint", 0.5f),
			("SnailIdle", 0.5f), ("SnailTremor", 0.3f), ("SnailMove", 0.3f), ("SnailHide", 0.3f), ("SnailUnhide", 0.3f), ("SnailTap", 0.2f),
		};

		/// <summary>
		/// Set by Build and appended to by Piece, so Piece and Chip work only after Build has
		/// stored the content list here.
		/// </summary>
		static List<ContentAssistant.ContentAssistantItem> _items;

		/// <summary>
		/// Adds the pieces' prefabs to the content list and the pools, and gives the prefabs made before
		/// them (berries, bombs) the art and clips their code plays.
		/// </summary>
		public static void Build(ContentAssistant content, PoolManager pools)
		{
			_items = content.cItems;
			// ToList takes a snapshot of the prefabs that existed before this call (content items
			// plus berry prototypes); the pieces made below get their clips and art inside Piece
			// instead.
			foreach (GameObject prefab in _items.Select(i => i.item).Concat(pools.Berry_Prototypes).ToList())
			{
				// Only chips get clips here; the null-conditional skips prefabs with no Chip, and
				// a chip with no Animation is left without clips.
				Animation anim = prefab.GetComponent<Chip>()?.GetAnimation();
				if (anim != null) AddClips(anim);
				Fill(prefab);
				if (prefab.GetComponent<Rainbow>() && !prefab.GetComponent<Animator>()) prefab.AddComponent<Animator>();
				Bomb bomb = prefab.GetComponent<Bomb>();
				// A bomb whose range maximum is still 0 is treated as unset and gets 3 to 6; a
				// bomb with a range already set keeps it.
				if (bomb && bomb.mixBombRange.max == 0) bomb.mixBombRange = new MinMaxValueInt(3, 6);
			}
			// Names of bool fields that Piece sets to true; most pieces below take all three.
			string[] statics = { "_lockMatch", "_lockGravity", "_lockSwap" };

			Chip<Juice>("Juice", 8, "_lockMatch").gameObject.AddComponent<ChipArtSkins>();
			Chip<Juice>("JuiceBear", 9, "_lockMatch").gameObject.AddComponent<ChipArtSkins>();
			Chip<Nut>("Nut", 6);
			for (int c = 0; c <= 6; c++)
			{
				// Seven berries with stars: c from 0 to 5 gives ids 0 to 5, and c = 6 gives
				// BerryWS6 with id 10.
				Chip<BerryWithStar>("BerryWS" + c, c == 6 ? 10 : c).gameObject.AddComponent<ChipArtSkins>();
			}
			foreach (int c in new[] { 0, 1, 2, 3, 4, 5, 10 })
			{
				// Lizards use the same colour ids as the berries with stars (0 to 5 and 10), each
				// named Constants.LIZARD plus its id.
				Chip<Lizard>(Constants.LIZARD + c, c);
			}
			Chip<Fruitbox>("Fruitbox", 53, statics);
			Chip<GardenBox>("GardenBox", 51, statics);
			Chip<Shovel>("Shovel", 51);
			// Set is the reflection helper below, so it can write a private field by name; the
			// collection holds 11 one-sprite groups.
			Chip<ColorBlock>("ColorBlock", 17, statics).Set("_spriteCollcetion", Collection());
			Chip<ColorBottle>("ColorBottle", 29, statics);
			Chip<Turtle>("Turtle", 52, statics).moveSpeed = 0.3f;
			Chip<Umbrella>("Umbrella", 56, "_lockGravity");
			Chip<Ground>("Ground", 12, statics);
			Chip<Cap>("Cap", 31, statics);
			Chip<Bottle>("Bottle", 13, statics);
			Animal animal = Chip<Animal>("Animal", 55, statics);
			// collectId is given the same value as the chip id, 55.
			animal.collectId = 55;
			animal.Set("moveSpeed", 4f);
			string[] dogAnims = { "idle", "right", "left", "up", "down" };
			// The same names go to the chip's dogAnims field and to the skeleton below, each
			// lasting 0.5 seconds, so every name the chip asks for exists on the skeleton.
			animal.Set("dogAnims", dogAnims);
			SkeletonDataAsset skeleton = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			skeleton.animationNames = dogAnims;
			skeleton.animationDurations = dogAnims.Select(_ => 0.5f).ToArray();
			// The skeleton is given to the SkeletonAnimation held in the chip's dogAnimController
			// field.
			animal.Get<SkeletonAnimation>("dogAnimController").skeletonDataAsset = skeleton;
			Rocket rocket = Chip<Rocket>(Constants.ROCKET, 28);
			rocket.powerup = Match3Engine.Chip.PowerupType.Bomb;
			rocket.Set("_moveSpeed", 5f);
			rocket.Set("_moveCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
			// The shadow is a prefab of its own under the inactive holder; the rocket keeps only
			// its transform.
			rocket.Set("shadowPrefab", Prefab("RocketShadow", typeof(SpriteRenderer)).transform);

			// held pieces lock swapping and gravity but not matching; none is used for board
			// features that set no lock field.
			string[] held = { "_lockSwap", "_lockGravity" }, none = { };
			Piece<Ice>("Ice", 102, held);
			Piece<LockAbility>("LockAbility", 100, held);
			Piece<Soil>("Soil", 108, held, typeof(BorderedTile));
			Piece<Block>("Block", 101, statics);
			// Stone takes the three static locks plus _lockReplace.
			Piece<Stone>("Stone", 103, statics.Append("_lockReplace").ToArray());
			Piece<Yogurt>("Yogurt", 106, held, typeof(BorderedTile));
			// Water locks matching, gravity and replacing, but leaves swapping free.
			Piece<Water>("Water", 105, new[] { "_lockMatch", "_lockGravity", "_lockReplace" }, typeof(BorderedTile));
			// The snail's shell transform, read through Get, gets a renderer showing a sprite
			// named Shell.
			Piece<Snail>("Snail", 104, held).Get<Transform>("shellTr").gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("Shell");

			Piece<Grass>("Grass", 301, none);
			Piece<Wall>("Wall", 204, none);
			Piece<Portal>("Portal", 200, none);
			Piece<Transporter>("Transporter", 202, none);
			Piece<Collector>("Collector", 205, none);
			Piece<AnimalRoad>("AnimalRoad", 305, none, typeof(PathBorderedTile));
			// An id of -1 makes Piece leave the _id field as it is.
			Piece<LizardHole>(Constants.LIZARD_HOLE, -1, none);

			// One collect-effect prefab per chip colour id, plus 56, the Umbrella's id; each has a
			// child named Sprite with its own renderer and joins the pools' collect prototypes.
			foreach (int c in new[] { 0, 1, 2, 3, 4, 5, 10, 56 })
			{
				GameObject fly = Prefab("Umbrella_" + c, typeof(EffectBase), typeof(SimpleFlyAnimation), typeof(SpriteRenderer));
				new GameObject("Sprite").AddComponent<SpriteRenderer>().transform.SetParent(fly.transform, false);
				pools.CollectChip_Prototypes.Add(fly);
			}
		}

		/// <summary>
		/// A chip prefab: the piece with its id.
		/// </summary>
		static T Chip<T>(string name, int id, params string[] flags) where T : Chip
		{
			// Passes -1 so Piece leaves _id untouched; the chip's id is then set through its id
			// member.
			T chip = Piece<T>(name, -1, flags);
			chip.id = id;
			return chip;
		}

		/// <summary>
		/// A piece prefab listed under its name: the component, with its lock flags set, on an object with
		/// a sprite and an Animation holding the clips, then wired and filled as the inspector would.
		/// </summary>
		static T Piece<T>(string name, int id, string[] flags, params Type[] extra) where T : MonoBehaviour
		{
			GameObject go = Prefab(name);
			T piece = go.AddComponent<T>();
			// Each name sets a bool field to true; Set ignores a name that no class in the chain
			// declares.
			foreach (string flag in flags) piece.Set(flag, true);
			// Extra components are added before the field pass below, so fields that point at them
			// can find them on the same object.
			foreach (Type t in extra) go.AddComponent(t);
			go.AddComponent<SpriteRenderer>();
			Animation anim = go.AddComponent<Animation>();
			AddClips(anim);
			piece.Set("_animation", anim);
			if (id >= 0) piece.Set("_id", id);
			// For each script, every empty field whose type is a Component from the engine's
			// assembly is pointed at the object's own component of that type, never at the script
			// itself. For example, Soil gets the BorderedTile added above.
			foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
			{
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
					{
						Component own = f.FieldType.Assembly == typeof(Chip).Assembly && f.FieldType.IsSubclassOf(typeof(Component)) ? go.GetComponent(f.FieldType) : null;
						if (own != null && own != c && f.GetValue(c) == null) f.SetValue(c, own);
					}
				}
			}
			// Wiring runs after that pass, so it only makes child objects for references that are
			// still empty, to a depth of 2.
			foreach (Component c in go.GetComponents<Component>()) Wire(c, 2);
			// Fill runs last, giving art to the renderers made by the wiring as well.
			Fill(go);
			_items.Add(new ContentAssistant.ContentAssistantItem { item = go });
			return piece;
		}

		static void AddClips(Animation anim)
		{
			foreach (var (name, length) in Clips)
			{
				// Clips are looked up by name, so clips a prefab already has are kept and only
				// missing ones are added.
				if (anim.GetClip(name) == null) anim.AddClip(new AnimationClip(name, length), name);
			}
		}

		/// <summary>
		/// The art the inspector holds for the prefab and its children: every renderer shows a sprite, and
		/// every empty list of sprites, colours, renderers or parts of the game's components gets its
		/// entries (an art root one renderer, a bordered tile its four corners).
		/// </summary>
		static void Fill(GameObject go)
		{
			// Inactive children are included; each renderer without a sprite gets one named after
			// its object.
			foreach (SpriteRenderer sr in go.GetComponentsInChildren<SpriteRenderer>(true))
			{
				if (sr.sprite == null) sr.sprite = new Sprite(sr.gameObject.name);
			}
			foreach (MonoBehaviour c in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				// Only scripts from the engine's assembly are filled.
				if (c.GetType().Assembly != typeof(Chip).Assembly) continue;
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
					{
						// Only public or SerializeField fields whose value is an empty array go
						// on; null, non-array and filled fields are skipped.
						if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !(f.GetValue(c) is Array a) || a.Length > 0) continue;
						Type e = f.FieldType.GetElementType();
						// Length: 16 for any array on a BorderedTile and for sprite or string
						// arrays, 1 for an art root, 4 otherwise. For example, a Transform array
						// on a Wall gets 4 children.
						int n = c is BorderedTile || e == typeof(Sprite) || e == typeof(string) ? 16 : c is ArtRootComponent ? 1 : 4;
						Array filled = Array.CreateInstance(e, n);
						for (int i = 0; i < n; i++)
						{
							if (e == typeof(Sprite)) filled.SetValue(new Sprite(f.Name + i), i);
							else if (e == typeof(string)) filled.SetValue("FFFFFF", i);
							else if (e == typeof(GameObject) || e == typeof(Transform) || e.IsAssignableFrom(typeof(SpriteRenderer)))
							{
								GameObject part = new GameObject(f.Name + i);
								part.transform.SetParent(c.transform, false);
								SpriteRenderer sr = part.AddComponent<SpriteRenderer>();
								filled.SetValue(e == typeof(GameObject) ? part : e == typeof(Transform) ? part.transform : sr, i);
							}
						}
						// Element types matched by no branch leave every entry null, so the field
						// keeps its empty array.
						if (filled.GetValue(0) != null) f.SetValue(c, filled);
					}
				}
			}
		}

		static SpriteCollection Collection()
		{
			SpriteCollection collection = ScriptableObject.CreateInstance<SpriteCollection>();
			collection.list = Enumerable.Range(0, 11).Select(i => new SpriteCollection.SpriteGroup { name = i.ToString(), sprites = new[] { new Sprite("ColorBlock" + i) } }).ToList();
			return collection;
		}

		static void Set(this object o, string field, object value)
		{
			// Walks from the runtime type up to object, and the first class declaring the field
			// wins; if no class declares it, nothing is written.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(o, value);
					return;
				}
			}
		}

		static T Get<T>(this object o, string field)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
				// The cast throws when the field holds another type; a missing field yields
				// default.
				if (f != null) return (T)f.GetValue(o);
			}
			return default;
		}
	}
}
