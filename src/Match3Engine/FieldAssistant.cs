/*
 * Builds a match-3 board from level data and keeps registries and query helpers for the objects
 * placed on it. CreateField destroys any previous board, resets the session, clears the
 * registries, creates Slot objects from cell data, converts per-cell color-bottle data into the
 * newer array form, and then runs the element generators in a fixed order. Level rows are stored
 * top-down while slot y counts upward, so the generators read row height - y - 1 for slot (x, y).
 * Slots are parented under slotFolder and most placed items under their slot, so destroying
 * slotFolder removes the whole board. The remaining methods pick random slots, walk neighbours and
 * decide whether a chip may be swapped, replaced or set.
 */
using Match3Engine.Abilities;
using Match3Engine.Core.Ability;
using Match3Engine.Scripts.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Board state and placement helpers live on this component. The lists below describe the
	/// current board and are emptied by ClearAllCacheditems when a board is built or removed.
	/// </summary>
	public class FieldAssistant : MonoSingleton<FieldAssistant>
	{
		/// <summary>
		/// Registry of the board's slots. GenerateSlots walks it to initialize slots and add
		/// borders, and the random-slot helpers draw from it.
		/// </summary>
		public List<Slot> allSlots = new List<Slot>();
		/// <summary>
		/// Scanned by GetChips&lt;T&gt; to find chips of a given runtime type.
		/// </summary>
		public List<Chip> allChips = new List<Chip>();
		public List<Berry> allBerries = new List<Berry>();
		public List<Transporter > allTransporters = new List<Transporter>();
		public List<SlotGravity> allSlotGravities = new List<SlotGravity>();
		/// <summary>
		/// Per-type lists of other board objects. The key is the type argument given to CacheItem,
		/// which need not be the item's runtime type.
		/// </summary>
		public Dictionary<System.Type, List<MonoBehaviour> > allOther = new Dictionary<System.Type,List<MonoBehaviour> >();
		/// <summary>
		/// World distance between neighbouring slot centres. GenerateSlots uses it to centre the
		/// grid: with width 9, column 0 sits at x = -0.7 * 4 = -2.8 and column 8 at +2.8.
		/// </summary>
		public float slotOffset = 0.7f;
		/// <summary>
		/// Slot objects indexed [x, y] with y counting up from the bottom row. Cells without a slot
		/// stay null.
		/// </summary>
		public Grid<Slot> slots;
		[HideInInspector]
		public Field field;
		[HideInInspector]
		public GameObject slotFolder;
		public Match3Level.FieldData fieldData;

		/// <summary>
		/// Both sizes read 0 while no field is loaded.
		/// </summary>
		public int FieldWidth { get { return field == null?0:field.width; } }
		public int FieldHeight {get { return field == null?0:field.height;}}
		#region cached items

		/// <summary>
		/// The list is keyed by the compile-time T. Adding the same item twice stores it twice.
		/// </summary>
		public void CacheItem<T>(T item) where T : MonoBehaviour {
			if (!allOther.ContainsKey(typeof(T))) {
				allOther.Add(typeof(T),new List<MonoBehaviour>());
			}
			allOther[typeof(T)].Add(item);
		}

		/// <summary>
		/// Looks up the item's runtime type. An item cached under a base type argument is not found
		/// here, and List.Remove drops only the first matching entry.
		/// </summary>
		public void RemoveCachedItem(MonoBehaviour item) {
			System.Type t = item.GetType();
			if (!allOther.ContainsKey(t)) {
				return;
			}
			allOther[t].Remove(item);
		}

		//! Removes an item cached under the type argument T, as CacheItem<T> keyed it.
		public void RemoveCachedItem<T>(MonoBehaviour item) where T : MonoBehaviour {
			if (allOther.ContainsKey(typeof(T))) {
				allOther[typeof(T)].Remove(item);
			}
		}

		/// <summary>
		/// Returns the dictionary's own list, so changes made by the caller change the cache.
		/// Returns null if T was never cached.
		/// </summary>
		public List<MonoBehaviour > GetCachedMonoItems<T>() where T : MonoBehaviour{
			if (allOther.ContainsKey(typeof(T))) {
				return allOther[typeof(T)];
			}
			return null;
		}

		/// <summary>
		/// Builds a new list on each call and includes subclasses of T. The result is empty, not
		/// null, when nothing matches.
		/// </summary>
		public List<T> GetChips<T>() where T: Chip {
			List<T> rc = new List<T>();
			for (int i = 0; i < allChips.Count; i++) {
				if (allChips[i] is T) {
					rc.Add(allChips[i] as T);
				}
			}
			return rc;
		}

		/// <summary>
		/// Copies with `as T`, so any entry that is not a T becomes null in the result. Returns
		/// null when the key is absent, but an empty list when the key exists with no items.
		/// </summary>
		public List <T > GetItems<T>() where T : MonoBehaviour {
			List<T > rc = new List<T >();
			if (allOther.ContainsKey(typeof(T))) {
				for (int i =0; i < allOther[typeof(T)].Count; i++) {
					rc.Add(allOther[typeof(T)][i] as T);
				}
				return rc;
			}
			return null;
		}

		public int GetCachedItemsCount(Type type) {
			if (!allOther.ContainsKey(type)) {
				return 0;
			}
			return allOther[type].Count;
		}

		public bool HasCachedItems(Type type) {
			return allOther.ContainsKey(type) && (0 < allOther[type].Count);
		}

		/// <summary>
		/// Creates an empty list when the type is missing, so the caller always gets a live list it
		/// can add to.
		/// </summary>
		public List<MonoBehaviour > ForceCachedItemsList(Type type) {
			if (!allOther.ContainsKey(type)) {
				allOther[type] = new List<MonoBehaviour >();
			}
			return allOther[type];
		}

		#endregion

		#region Field generation

		/// <summary>
		/// Order matters here. The old board is destroyed and the registries are cleared before new
		/// slots exist, and field and fieldData must be set before GenerateSlots reads them.
		/// ProcessOldCompability must run before GenerateFieldElements because GenerateChips and
		/// GenerateColorBottles read fieldData.colorBottles.
		/// </summary>
		public void CreateField(Field f, Match3Level.FieldData fd) {
			RemoveFieldImmediately();


			field = f;
			fieldData = fd;

			FieldCamera.Instance.SetSize();

			SessionAssistant.Instance.FullReset();

			// Clearing before GenerateSlots leaves only the new board's objects in the registries.
			ClearAllCacheditems();
			GenerateSlots();

			ProcessOldCompability();
			GenerateFieldElements();
		}

		/// <summary>
		/// Caps, umbrellas and other blockers are placed before or alongside GenerateChips, which
		/// leaves those cells empty (-1). GenerateAnimalRoad comes last because it looks up the
		/// Animal chips created by GenerateAnimals.
		/// </summary>
		void GenerateFieldElements() {
			GenerateWalls();
			GenerateLizards();
			GeneratePortals();
			GenerateCollectors();
			GenerateMoves();
			GenerateChips();
			GenerateUmbrellas();
			GenerateGround();
			GenerateBottles();
			GenerateGardenBoxes();
			GenerateFruitboxes();
			GenerateColorBottles();
			GenerateAnimals();
			GenerateGrass();
			GenerateColorBlocks();
			GenerateStones();
			GenerateTurtles();
			GenerateWater();
			GenerateTransporters();
			GenerateAnimalRoad();


			// slotFolder was created at the origin and each slot kept its world position when
			// parented, so moving the folder shifts the whole board to FieldCamera.HIDDEN_Y in one
			// step.
			slotFolder.transform.position = new Vector3(0, FieldCamera.HIDDEN_Y, 0);

			// The session is enabled only after every element has been placed.
			SessionAssistant.Instance.enabled = true;
		}

		/// <summary>
		/// Turns each cell's comma-separated cbId into a ColorBottleData entry. For example, cbId
		/// "1,3" with capacity 2 in column 4 gives colorEnumeration [1, 3] and xPos 4. yPos keeps
		/// the data row (height - j - 1), which later code flips back. int.Parse throws on any
		/// entry that is not a number.
		/// </summary>
		void ProcessOldCompability() {
			//color bottles compability
			int i, j;
			List<Match3Level.ColorBottleData> list = new List<Match3Level.ColorBottleData>();
			for (i = 0; i < field.width; i++) {
				for (j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if(!string.IsNullOrEmpty(cell.cbId) && cell.cBCapacity > 0) {
						string[] cs = cell.cbId.Split(',');
						int[] ca = new int[cs.Length];
						for(int t = 0; t < cs.Length; t++) {
							ca[t] = int.Parse(cs[t]);
						}
						list.Add(new Match3Level.ColorBottleData() { capacity = cell.cBCapacity, colorEnumeration = ca, xPos = i, yPos = field.height - j - 1 });
					}
				}
			}
			// Replaces the whole colorBottles array, but only when at least one cell carried
			// legacy data.
			if(0 < list.Count) fieldData.colorBottles = list.ToArray();
		} 

		

		/// <summary>
		/// Hides the field through the camera first, then destroys it and empties the registries.
		/// </summary>
		public void RemoveField() {
			FieldCamera.Instance.HideField();
			RemoveFieldImmediately();
			ClearAllCacheditems();
		}

		/// <summary>
		/// Only the registry lists are emptied here; no board objects are destroyed.
		/// </summary>
		void ClearAllCacheditems() {
			
			allChips.Clear();
			allSlots.Clear();
			allSlotGravities.Clear();
			allOther.Clear();
			allBerries.Clear();
		}

		public void RemoveFieldImmediately() {
			// Destroying the folder removes every slot and the items parented under them. Unity's
			// Destroy finishes at the end of the frame, and a destroyed folder then tests false.
			if(slotFolder) Destroy(slotFolder);
		}

		/// <summary>
		/// A slot is created where the cell exists or holds water. Its local position centres the
		/// grid; for example, with height 9, row j = 0 gets y = -0.7 * 4 = -2.8, the bottom of the
		/// board.
		/// </summary>
		void GenerateSlots() {
			slotFolder = new GameObject("Slots");
			slots = new Grid<Slot>(field.width, field.height, null);
			Vector3 pos;
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					// field.slots records which cells have a slot. Every later generator checks
					// it, and so does CanMakeSwap.
					field.slots[i, j] = cell.exists || cell.water;
					Slot slot;
					Transform parent = slotFolder.transform;
					if (field.slots[i, j]) {
						pos = new Vector3()
						{
							x = -slotOffset * (((float)field.width - 1) * 0.5f - i),
							y = -slotOffset * (((float)field.height - 1) * 0.5f - j) - 0f,
							z = 0
						};
					    
					    slot = ContentAssistant.Instance.GetItem<Slot>("SlotEmpty", pos);
						slot.name = "Slot_" + i + "x" + j;
						slot.transform.SetParent(parent);
						slot.x = i;
						slot.y = j;
						slot.HideSelection();
						slots[i, j] = slot;
						slot.GetComponent<SlotGravity>().Initialize(slot);
						// Birth cells keep and initialize their SlotGenerator. All other slots
						// have the component removed.
						if (cell.birth) {
							slot.GetComponent<SlotGenerator>().Initialize(slot);
							slot.hasBirthPoint = cell.birth;
						} else {
							UnityEngine.Object.Destroy(slot.GetComponent<SlotGenerator>());
						}
					}

				}
			}
			// Runs only after the whole grid has been assigned, so each Initialize sees every
			// neighbour.
			foreach (Slot slot in allSlots) {
				slot.Initialize();
			}
			bool emptySlot;
			//set field borders
			foreach (Slot slot in allSlots) {
				emptySlot = false;
				foreach (var side in Utils.DirMap) {
					if (!GetSlot(slot.x + side.Value[0], slot.y + side.Value[1])) {
						emptySlot = true;
						break;
					}
				}
				if (emptySlot) {
					FieldBorder border = ContentAssistant.Instance.GetItem<FieldBorder>("FieldBorder");
					border.transform.position = slot.transform.position;

					border.name = "FieldBorder";
					border.transform.SetParent(slot.transform);
					border.slot = slot;
					border.Initialize();

				}
			}
		}

		/// <summary>
		/// All Water objects are created first and DetectBorders runs afterwards, so each one sees
		/// its water neighbours.
		/// </summary>
		void GenerateWater() {
			List<Water> list = new List<Water>();
			Water water;
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.water) {
							Slot slot = GetSlot(i, j);
							water = GetNewAbility<Water>("Water", slot);
							water.Initialize(cell.whole);
							water.slot = slot;
							list.Add(water);
						}
					}
				}
			}
			foreach(Water w in list) {
				w.DetectBorders();
			}
		}

		void GenerateGrass() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.leaf > 0) {
							Grass grass = GetNewSubstrate<Grass>("Grass", GetSlot(i, j));
							grass.Initialize(cell.leaf);
						}
					}
				}
			}
		}

		/// <summary>
		/// Each road is linked to the first non-target Animal with the same animalId, in scan order
		/// (column by column, bottom row first). Borders are updated only after every road exists,
		/// and then every non-target animal initializes its road.
		/// </summary>
		void GenerateAnimalRoad() {
			List<AnimalRoad> list = new List<AnimalRoad>();
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.subId == 305) {
							AnimalRoad road = GetNewSubstrate<AnimalRoad>("AnimalRoad", GetSlot(i, j));
							road.name = "AnimalRoad" + cell.animalId + "_" + cell.animalRoadId;
							road.Initialize(cell.animalId, cell.animalRoadId);
							//find animal
							Animal animal = GetChips<Animal>().Find(a => (a.animId == cell.animalId) && !a.isTarget);
							if (animal) {
								animal.road.Add(road);
							}
							list.Add(road);
						}
					}
				}
			}
			foreach (AnimalRoad r in list) {
				r.UpdateBorders();
			}

			List<Animal > animals = GetChips<Animal>().FindAll(x => !x.isTarget);
			foreach (Animal anim in animals) {
				anim.InitializeRoad();
			}
		}

		Sprite GetPhotoMask(string photoId) {
			return AssetBundlesLoader.Instance.GetResourceAsset<Sprite>(
			"commonresources", "Photos", photoId, "png", true);
		}

		/// <summary>
		/// Only coloured blocks (blockColor &gt;= 0) become ColorBlock chips here. Uncoloured
		/// blocks are added as abilities in SetAbilitiesForChip.
		/// </summary>
		void GenerateColorBlocks() {
			int blockID = 0;
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					blockID = cell.block;
					if (field.slots[i, j]) {
						if (blockID > 0) {
							if (cell.blockColor >= 0) {
								ColorBlock colorblock = GetNewChip<ColorBlock>("ColorBlock", GetSlot(i, j));
								colorblock.Initialize(blockID, cell.blockColor);
							}
						}
					}
				}
			}
			SlotGravity.Reshading();
		}

		void GenerateStones() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.rock > 0) {
							Stone stone = GetNewAbility<Stone>("Stone", GetSlot(i, j));
							stone.Initialize(cell.rock);
						}
					}
				}
			}
			SlotGravity.Reshading();
		}

		void GenerateGardenBoxes() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.gardenBox > 0) {
							GardenBox garden = GetNewChip<GardenBox>("GardenBox", GetSlot(i, j));
							garden.Initialize(51, cell.gardenBox);
						}
					}
				}
			}
			SlotGravity.Reshading();
		}

		/// <summary>
		/// A negative fruit value is clamped to 0; for example, -1 gives a count of 0.
		/// </summary>
		void GenerateFruitboxes() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.isFruitBox) {
							Fruitbox box = GetNewChip<Fruitbox>("Fruitbox", GetSlot(i, j));
							box.Initialize(Mathf.Max(0, cell.fruit));
						}
					}
				}
			}
			SlotGravity.Reshading();
		}

		/// <summary>
		/// Lizard holes are parented straight to the slot rather than added as substrates. They
		/// carry the cell's colour settings.
		/// </summary>
		void GenerateLizards() {


			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.lizardBirth) {
							Slot slot = GetSlot(i, j);
							LizardHole hole = ContentAssistant.Instance.GetItem<LizardHole>("LizardHole");
							hole.transform.position = slot.transform.position;
							hole.name = "LizardHole_" + i + "x" + j;
							hole.transform.parent = slot.transform;
							hole.slot = slot;
							hole.color = cell.lizardColor;
							hole.plus = cell.lizardExtBirth;
							hole.firstColor = cell.lizardStartColor;
						}
					}
				}
			}
		}

		void GenerateCollectors() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.isColletor) {
							GetNewSubstrate<Collector>("Collector", GetSlot(i, j));
						}
					}
				}
			}
		}

		/// <summary>
		/// Each entry is [streamNum, streamLenght, flag, x, y, streamSide]. Entries are sorted by
		/// id and then length, grouped by id, and each group is linked into a ring.
		/// </summary>
		void GenerateTransporters() {
			List<int[]> infoList = new List<int[]>();
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.streamNum > 0) {
							infoList.Add(new int[] { cell.streamNum, cell.streamLenght, cell.streamCel ? 0 : 1, i, j, cell.streamSide });
						}
					}
				}
			}
			// Without this early return, the empty group added after the loop would make team[0]
			// throw.
			if (infoList.Count == 0) return;
			//Sort by teleport number and lenght
			infoList.Sort((int[] a, int[] b) => {
				if (a[0] != b[0]) {
					return a[0] - b[0];
				}
				else {
					return a[1] - b[1];
				}
			});
			//split by teleport id
			List<List<Transporter>> transportTeams = new List<List<Transporter>>();
			List<Transporter> splitList = new List<Transporter>();
			for (int i = 0; i < infoList.Count; i++) {
				// Sorting keeps equal ids together, so comparing against the group's first
				// transporter is enough to detect a new group.
				if (splitList.Count > 0 && splitList[0].TransportId != infoList[i][0]) {
					transportTeams.Add(splitList);
					splitList = new List<Transporter>();
				}
				Transporter newTransporter = GetNewSubstrate<Transporter>("Transporter", GetSlot(infoList[i][3], infoList[i][4]));
				newTransporter.TransportId = infoList[i][0];
				newTransporter.arrowSide = infoList[i][5];
				splitList.Add(newTransporter);
			}
			// The last group is never closed inside the loop, so it is added here.
			transportTeams.Add(splitList);
			//Create ring
			foreach (List<Transporter> team in transportTeams) {
				team[0].Prev = team[team.Count - 1];
				team[team.Count - 1].Next = team[0];
				team[0].Main = true;
				for (int i = 0; i < team.Count; i++) {
					if (i > 0) {
						team[i].Prev = team[i - 1];
					}
					if (i < team.Count - 1) {
						team[i].Next = team[i + 1];
					}
				}
			}
			// Initialize runs only after every Prev and Next link has been set.
			foreach (List<Transporter> team in transportTeams) {
				foreach (Transporter transporter in team) {
					transporter.Initialize();
				}
			}
		}

		void GenerateWalls() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					Slot sl = GetSlot(i, j);
					// Walls are placed only on cells that have a slot.
					if (!sl) continue;
					if (cell.borderRight) {
						AddNewWall(sl, Side.Right);
					}
					if (cell.borderLeft) {
						AddNewWall(sl, Side.Left);
					}
					if (cell.borderUp) {
						AddNewWall(sl, Side.Top);
					}
					if (cell.borderDown) {
						AddNewWall(sl, Side.Bottom);
					}
				}
			}
		}

		/// <summary>
		/// Example: a Right wall on (2, 3) also gives (3, 3) a hidden Left wall, so both slots
		/// report the wall but only one is drawn. No wall is added where the side already has one.
		/// </summary>
		void AddNewWall(Slot sl, Side side) {
			if (!sl.GetWall(side)) {
				Wall wallSl = GetNewWall("Wall", sl);
				wallSl.Initialize(side);
				Slot neighbour = sl[side];
				if (neighbour && !neighbour.GetWall(Utils.MirrorSide(side))) {
					//create and hide mirror
					wallSl = GetNewWall("Wall", neighbour);
					wallSl.Initialize(Utils.MirrorSide(side));
					wallSl.art.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Caps take their slot here; GenerateChips later sets those cells to -1 so no chip is
		/// placed there.
		/// </summary>
		void GenerateMoves() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.countFreeMoves > 0) {
							Cap cap = GetNewChip<Cap>("Cap", GetSlot(i, j));
							cap.Initialize(cell.countFreeMoves);
							SetLock(cap, cell.locks);
							SetIce(cap, cell.ice);
						}
					}
				}
			}
			SlotGravity.Reshading();
		}

		void GenerateUmbrellas() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.umbrella > 0) {
							Umbrella umbrella = GetNewChip<Umbrella>("Umbrella", GetSlot(i, j));
							umbrella.Initialize(cell.umbrella, cell.umbrellaColors);
						}
					}
				}
			}
			SlotGravity.Reshading();
		}

		/// <summary>
		/// Runs in two passes. The first pass fills field.chips with an id per cell, where -1 means
		/// no chip. field.FirstChipGeneration then processes that array, and the second pass
		/// creates objects for the resulting ids read through field.GetChip.
		/// </summary>
		void GenerateChips() {
			int x, y, ch;
			Chip newChip = null;
			for (x = 0; x < field.width; x++) {
				for (y = 0; y < field.height; y++) {
					Match3Level.CellData cell = fieldData.GetCell(x, field.height - y - 1);
					// For example, fruit 2 gives id 3, while any fruit above 11 gives id 0. The
					// later overrides below win, so a blocker on a lizard cell still forces -1.
					int fruitId = cell.fruit > 11 ? 0 : cell.fruit + 1;


					if (cell.streamNum > 0 && !cell.streamCel) {
						fruitId = 21;
					}

					if (cell.streamNum == 0 && cell.water) {
						fruitId = -1;
					}

					if (cell.mud > 0) {
						fruitId = -1;
					}

					if (cell.lizardBirth) {
						if (cell.lizardColor >= 0) {
							fruitId = cell.lizardColor + 1;
						}
					}

					if (cell.countFreeMoves > 0) {
						fruitId = -1;
					}

					if (!string.IsNullOrEmpty(cell.cbId) && cell.cBCapacity > 0) fruitId = -1;

					if (cell.cornColor >= 0 || cell.easterGrass > 0 || cell.blockColor >= 0 || cell.gardenBox > 0 || cell.isFruitBox) {
						fruitId = -1;
					}
					if (cell.ladyBug > 0 || cell.turtle || cell.rock > 0) {
						fruitId = -1;
					}
					if (cell.umbrella > 0) {
						fruitId = -1;
					}
					if (cell.fruit == 55) fruitId = -1;
					if (cell.fruit == 32) fruitId = -1;
					field.chips[x, y] = fruitId;
				}
			}

			if (fieldData.colorBottles != null && 0 < fieldData.colorBottles.Length) {
				for (int i = 0; i < fieldData.colorBottles.Length; i++) {
					Match3Level.ColorBottleData cbData = fieldData.colorBottles[i];
					// yPos holds the data row, so it is flipped back; with height 9, yPos 2
					// becomes y 6.
					field.chips[cbData.xPos, field.height - cbData.yPos - 1] = -1;
				}
			}

			field.FirstChipGeneration();
			for (x = 0; x < field.width; x++) {
				for (y = 0; y < field.height; y++) {
					Match3Level.CellData cell = fieldData.GetCell(x, field.height - y - 1);
					ch = field.GetChip(x, y);
					if (ch >= 0) {
						if (ch == 20) {
							GetNewChip<Empty>("EmptyChip", GetSlot(x, y));
						}
						else {
							// bombPower 1-4 gives bomb radius 0-3, 5 a Rainbow, 6-7 radius 4-5 and
							// 8 a rocket. Any other power creates no chip.
							if (cell.bombPower > 0) {
								switch (cell.bombPower) {
									case 1:
									case 2:
									case 3:
									case 4:
										newChip = AddPowerup(x, y, cell.bombPower - 1);
										break;
									case 5:
										newChip = GetNewChip<Rainbow>("Rainbow", GetSlot(x, y));
										break;
									case 6:
									case 7:
										newChip = AddPowerup(x, y, cell.bombPower - 2);
										break;
									case 8:
										newChip = GetNewChip<BombRocket>("Bomb_Rocket", GetSlot(x, y));
										break;
								    default:
								        break;
								}
							}
							else if (ch == 8) {
								newChip = GetNewChip<Juice>("Juice", GetSlot(x, y));
							}
							else if(ch == 9) {
								newChip = GetNewChip<Juice>("JuiceBear", GetSlot(x, y));
								(newChip as Juice).Initialize(fieldData.jam.artSkinId);
							}
							else if (ch == 6) {
								newChip = GetNewChip<Nut>("Nut", GetSlot(x, y));
							}
							else if (6 > ch || ch == 10) {
								if (cell.star) {
									// Id 10 uses the prefab numbered 6, for example "BerryWS6".
									newChip = GetNewChip<BerryWithStar>("BerryWS" + (ch == 10 ? 6 : ch), GetSlot(x, y));
									(newChip as BerryWithStar).Initialize(cell.artSkinId);
								}
								else {
									newChip = GetNewBerry(ch, GetSlot(x, y), GetSlot(x, y).transform.position);
								}
							}
							else {
								Debug.Log("No chip with id: " + ch);
							}


							// When no chip was made, the block ability goes on the slot instead,
							// initialized with cell.block as it is.
							if (newChip != null) {
								SetAbilitiesForChip(newChip, cell);
								// newChip is declared outside the loop. Resetting it stops a later
								// cell from reapplying abilities to this chip.
								newChip = null;
							}
							else {
								SetAbilitiesForSlot(GetSlot(x, y), cell);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Block is added only when the cell's block is not a coloured ColorBlock.
		/// </summary>
		void SetAbilitiesForChip(Chip chip, Match3Level.CellData cell) {
			SetIce(chip, cell.ice);
			SetLock(chip, cell.locks);
			SetSoil(chip, cell.soil);

			if (cell.blockColor < 0 && cell.block > 0) {
				Block block = GetNewAbility<Block>("Block", chip);
				block.Initialize(cell.block);
			}
			if (cell.yogurt > 0) {
				Yogurt y = GetNewAbility<Yogurt>("Yogurt", chip);
				y.Initialize();
			}
			if (cell.snail) {
				Snail y = GetNewAbility<Snail>("Snail", chip);
				y.Initialize(cell);
			}
		}

		void SetAbilitiesForSlot(Slot slot, Match3Level.CellData cell) {
			Block block = GetNewAbility<Block>("Block", slot);
			block.Initialize(cell.block);
		}

		/// <summary>
		/// Portals pair by opposite ids, so 3 connects with -3. Id 0 means no portal. When several
		/// portals share an id, the last pairing processed sets the final link. Initialize runs
		/// after all pairing is done.
		/// </summary>
		void GeneratePortals() {
			Portal portal;
			List<Portal> list = new List<Portal>();
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						if (cell.rabbitHole != 0) {
							portal = GetNewSubstrate<Portal>("Portal", GetSlot(i, j));
							portal.portald = cell.rabbitHole;
							list.Add(portal);
						}
					}
				}
			}
			foreach (Portal p1 in list) {
				foreach (Portal p2 in list) {
					if (p1.portald == -p2.portald) {
						p1.Connected = p2;
						p2.Connected = p1;
						break;
					}
				}
			}
			foreach (Portal p in list) {
				p.Initialize();
			}
		}

		void GenerateGround() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						// Ground is skipped on cells that also have a rock.
						if (cell.mud > 0 && cell.rock < 1) {
							Ground gr = GetNewChip<Ground>("Ground", GetSlot(i, j));
							gr.Initialize(cell.mud);

						}
					}
				}
			}
		}

		void GenerateAnimals() {
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					if (field.slots[i, j]) {
						// Cells with fruit 55 hold animals; GenerateChips sets those cells to -1.
						if (cell.fruit == 55) {
							Animal gr = GetNewChip<Animal>("Animal", GetSlot(i, j));
							gr.Initialize(cell.animalId, cell.animalTarget);
						}
					}
				}
			}
		}

		void GenerateBottles() {
			Bottle bottle;
			int cap;
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					Match3Level.CellData cell = fieldData.GetCell(i, field.height - j - 1);
					cap = cell.ladyBug;
					if (field.slots[i, j]) {
						if (cap > 0) {
							bottle = GetNewChip<Bottle>("Bottle", GetSlot(i, j));
							bottle.Initialize(cap);
						}
					}
				}
			}
			SlotGravity.Reshading();
		}

		/// <summary>
		/// Reads line data directly. A colors string of "1,4" gives [1, 4]. An empty string or a
		/// leading -1 switches to random mode, which uses every fieldData.fruits num, for example
		/// [0, 2, 5].
		/// </summary>
		void GenerateTurtles() {
			Turtle turtle = null;
			for (int i = 0; i < field.width; i++) {
				for (int j = 0; j < field.height; j++) {
					if (fieldData.lines[field.height - j - 1].cells[i].turtle) {
						turtle = GetNewChip<Turtle>("Turtle", GetSlot(i, j));
						int[] gs = null;
						string cs = fieldData.lines[field.height - j - 1].cells[i].colors;
						if (string.IsNullOrEmpty(cs)) cs = "-1";
						string[] css = cs.Split(',');
						gs = new int[css.Length];
						for (int q = 0; q < css.Length; q++) {
							gs[q] = int.Parse(css[q]);
						}
						if (gs[0] == -1) {//random mode
							gs = new int[fieldData.fruits.Length];
							for (int q = 0; q < gs.Length; q++) {
								gs[q] = fieldData.fruits[q].num;
								turtle.random = true;
							}
						}
						turtle.Initialize(fieldData.lines[field.height - j - 1].cells[i].moveRight, gs);
					}
				}
			}
			SlotGravity.Reshading();
		}

		void GenerateColorBottles() {
			if(fieldData.colorBottles != null && 0 < fieldData.colorBottles.Length) {
				for(int i = 0; i < fieldData.colorBottles.Length; i++) {
					Match3Level.ColorBottleData cbData = fieldData.colorBottles[i];
					int x = cbData.xPos;
					int y = field.height - cbData.yPos - 1;
					ColorBottle bottle = GetNewChip<ColorBottle>("ColorBottle", GetSlot(x, y));
					bottle.Initialize(cbData);
				}
			}
			SlotGravity.Reshading();
		}
		#endregion
		#region quick helpers
		/// <summary>
		/// Example: id 43 gives "BerryWS3". Ids below 6 or equal to 10 become berries. Ids that
		/// match no branch, such as 7, return null.
		/// </summary>
		public Chip GetNewRandomChip(Slot s) {
			int chipID = ChipSet.GetRandomChipId();
			if (chipID < 6 || chipID == 10) {
				return GetNewBerry(chipID, s, s.transform.position);
			}
			switch (chipID) {
				case 6:
					return GetNewChip<Nut>("Nut", s);
				case 8:
					return GetNewChip<Juice>("Juice", s);
				case 9:
					Juice juice = GetNewChip<Juice>("JuiceBear", s);
					juice.Initialize(1);
					return juice;
			}
			if (40 <= chipID && chipID <= 46) {
				return GetNewChip<BerryWithStar>("BerryWS" + (chipID - 40), s);
			}
			return null;
		}

		/// <summary>
		/// Ids below 10 use the pool with that index, and id 10 uses pool 6. With dontSet, the
		/// berry spawns without a parent and is not assigned to the slot. Ids above 10 leave berry
		/// null, so Spawn throws.
		/// </summary>
		public Chip GetNewBerry(int id, Slot s, Vector3 position, bool dontSet = false) {
			Berry berry = null;
			if (id < 10) {
				berry = PoolManager.Instance.Berry_Pools[id].GetObject();
			} else if(id == 10) {
				berry = PoolManager.Instance.Berry_Pools[6].GetObject();
			}

			berry.Spawn(!dontSet ? s.transform : null, position);
			if (!dontSet) s.SetChip(berry);
			return berry;
		}

		public T GetNewAbility<T>(string itemName, Slot s) where T : Ability {
			T ability = ContentAssistant.Instance.GetItem<T>(itemName);
			ability.name = itemName;
			s.AddAbility(ability, true);
			return ability;
		}

		/// <summary>
		/// Unlike the slot overload, this one also plays the ability's appear sound.
		/// </summary>
		public T GetNewAbility<T>(string itemName, Chip chip) where T : Ability {
			T ability = ContentAssistant.Instance.GetItem<T>(itemName);
			ability.name = itemName;
			chip.AddAbility(ability, true);
			AudioAssistant.Instance.Shot(ability.AudioFXData.AppearClipName, 0f);
			return ability;
		}

		/// <summary>
		/// With setParent false, the chip is placed at the slot's position but has no parent and is
		/// not registered with SetChip.
		/// </summary>
		public T GetNewChip<T>(string itemName, Slot parent, bool setParent = true) where T : Chip {
			T chip = ContentAssistant.Instance.GetItem<T>(itemName);
			chip.name = itemName;
			chip.transform.SetParent(setParent? parent.transform: null, setParent);
			chip.transform.position = parent.transform.position;
			if (setParent) parent.SetChip(chip);
			AudioAssistant.Instance.Shot(chip.AudioFXData.AppearClipName, 0f);
			return chip;
		}

		/// <summary>
		/// The name includes the slot coordinates, for example "Portal_2x5". The substrate is
		/// registered on the slot.
		/// </summary>
		public T GetNewSubstrate<T>(string itemName, Slot parent) where T : Substrate {
			T substrate = ContentAssistant.Instance.GetItem<T>(itemName);
			substrate.name = itemName + "_" + parent.x + "x" + parent.y;
			substrate.slot = parent;
			substrate.transform.SetParent(parent.transform);
			substrate.transform.position = parent.transform.position;
			parent.AddSubstrate(substrate);
			return substrate;
		}

		public Wall GetNewWall(string itemName, Slot parent) {
			Wall wall = ContentAssistant.Instance.GetItem<Wall>(itemName);
			wall.name = itemName + "_" + parent.x + "x" + parent.y;
			wall.slot = parent;
			wall.transform.SetParent(parent.transform);
			wall.transform.position = parent.transform.position;
			parent.AddWall(wall);
			return wall;
		}


		/// <summary>
		/// Nothing is added unless the power is above 0; SetIce and SetSoil follow the same rule.
		/// </summary>
		public void SetLock(Chip chip, int lockPow = 0) {
			if (lockPow > 0) {
				LockAbility lc = GetNewAbility<LockAbility>("LockAbility", chip);
				lc.Initialize(lockPow);
			}
		}

		public void SetIce(Chip chip, int shellPow = 0) {
			if (shellPow > 0) {
				Ice ice = GetNewAbility<Ice>("Ice", chip);
				ice.Initialize(shellPow);
			}
		}

		public void SetSoil(Chip chip, int soilPow = 0) {
			if (soilPow > 0) {
				Soil soil = GetNewAbility<Soil>("Soil", chip);
				soil.Initialize(soilPow);
			}
		}

		/// <summary>
		/// Hides any chip already there, then places prefab "Bomb_R" + radius, so radius 2 gives
		/// "Bomb_R2".
		/// </summary>
		public Bomb AddPowerup(int x, int y, int radius) {
			Slot slotAt = GetSlot(x, y);
			if (slotAt.GetChip()) {
				slotAt.GetChip().HideChip();
			}
			return GetNewChip<Bomb>("Bomb_R" + radius, slotAt);
		}

		public void AddPowerupWithDelay(int x, int y, int radius, float delay) {
			StartCoroutine(AddPowerupWithDelayRoutine(x, y, radius, delay));
		}

		/// <summary>
		/// The slot is looked up only after the delay, so the bomb replaces whatever chip is there
		/// at that time.
		/// </summary>
		IEnumerator AddPowerupWithDelayRoutine(int x, int y, int radius, float delay) {
			yield return new WaitForSeconds(delay);
			AddPowerup(x, y, radius);
		}

		public Bomb ReplaceRandomChipToPowerup(int radius, Predicate<Slot> condition) {
			Slot s = GetRandomSlot(null, condition);
			if (s != null) {
				return AddPowerup(s.x, s.y, radius);
			}
			return null;
		}

		public BombRocket ReplaceRandomChipToBombRocket(Predicate<Slot> condition, int power) {
			Slot s = GetRandomSlot(null, condition);
			if (s != null) {
				if (s.GetChip())
					s.GetChip().HideChip();
				BombRocket bomb = GetNewChip<BombRocket>("Bomb_Rocket", s);
				bomb.Initialize(power);
				return bomb;
			}
			return null;
		}

		/// <summary>
		/// Calls HideChip without a null check, so condition must accept only slots that hold a
		/// chip.
		/// </summary>
		public Chip ReplaceRandomChipToRainbow(Predicate<Slot> condition) {
			Slot s = GetRandomSlot(null, condition);
			if (s != null) {
				s.GetChip().HideChip();
				return GetNewChip<Rainbow>("Rainbow", s);
			}
			return null;
		}

		/// <summary>
		/// Draws slots at random without replacement, testing each at most once. simple is passed
		/// on as CanReplaceChip's berry-only flag. Returns null when no slot passes.
		/// </summary>
		public Slot GetRandomSlotToReplaceChip(bool simple = false, bool withoutTransporters = false) {
			int count = allSlots.Count;
			List<Slot> allItems = new List<Slot>(allSlots);
			Slot s = null;
			int r = 0;
			for (; count > 0; count--) {
				r = UnityEngine.Random.Range(0, count);
				s = allItems[r];
				if (CanReplaceChip(s, simple, withoutTransporters)) return s;
				allItems.RemoveAt(r);
			}
			return null;
		}

		/// <summary>
		/// Scans in reverse order. A null condition returns a plain copy of source.
		/// </summary>
		public List<Slot > GetSlotlist(List<Slot > source, Predicate<Slot > condition) {
			List<Slot > list = null;
			if (condition != null) {
				list = new List<Slot>();
				Slot s = null;
				for(int i = source.Count-1; 0 <= i; i--) {
					s = source[i];
					if (condition(s)) {
						list.Add(s);
					}
				}
			}
			else {
				list = new List<Slot>(source);
			}
			return list;
		}

		/// <summary>
		/// filter narrows the candidates and condition is then tried on random picks. condition
		/// must not be null. Example: with 3 candidates, a rejected pick at index 1 is removed and
		/// the next draw is among the remaining 2.
		/// </summary>
		public Slot GetRandomSlot(Predicate<Slot> filter, Predicate<Slot> condition) {
			List<Slot > allItems = null;
			if (filter != null) {
				Slot s = null;
				allItems = new List<Slot>();
				for (int i = allSlots.Count-1; 0 <= i; --i) {
					s = allSlots[i];
					if (filter(s)) {
						allItems.Add(s);
					}
				}
			}
			else {
				allItems = new List<Slot>(allSlots);
			}


			int count = allItems.Count;
			Slot s2 = null;
			int r = 0;
			for (; count > 0; count--) {
				r = UnityEngine.Random.Range(0, count);
				s2 = allItems[r];
				if (condition(s2)) return s2;
				allItems.RemoveAt(r);
			}
			return null;
		}

		/// <summary>
		/// Returns once needCount slots have been found, a shorter list if fewer exist, or null if
		/// none do. A needCount of 0 or less still returns one slot.
		/// </summary>
		public List<Slot> GetRandomSlots(Predicate<Slot> condition, int needCount) {
			List<Slot> lists = new List<Slot>(allSlots);
			List<Slot > rc = new List<Slot >();
			int count = lists.Count;
			Slot s = null;
			int r = 0;
			int sc = 0;
			for (; count > 0; count--) {
				r = UnityEngine.Random.Range(0, count);
				s = lists[r];
				if (condition(s)) {
					rc.Add(s);
					if (needCount <= ++sc) return rc;
				}
				lists.RemoveAt(r);
			}
			if (sc <= 0) return null;
			return rc;
		}

		/// <summary>
		/// Checks the slot's own neighbour links in the order left, right, top, bottom and returns
		/// the first match.
		/// </summary>
		public Slot GetNearSlot(Slot slot, Predicate<Slot> condition) {
			if (slot.leftSlot != null && condition(slot.leftSlot)) return slot.leftSlot;
			if (slot.rightSlot != null && condition(slot.rightSlot)) return slot.rightSlot;
			if (slot.topSlot != null && condition(slot.topSlot)) return slot.topSlot;
			if (slot.bottomSlot != null && condition(slot.bottomSlot)) return slot.bottomSlot;
			return null;
		}

		/// <summary>
		/// Uses grid coordinates and tries the four orthogonal neighbours before the four
		/// diagonals.
		/// </summary>
		public Slot GetSlotAround(Slot slot, Predicate<Slot> condition) {
			Slot s = GetSlot(slot.x + 1, slot.y);
			if (s && condition(s)) return s;
			s = GetSlot(slot.x - 1, slot.y);
			if (s && condition(s)) return s;
			s = GetSlot(slot.x, slot.y + 1);
			if (s && condition(s)) return s;
			s = GetSlot(slot.x, slot.y - 1);
			if (s && condition(s)) return s;

			s = GetSlot(slot.x + 1, slot.y + 1);
			if (s && condition(s)) return s;
			s = GetSlot(slot.x - 1, slot.y - 1);
			if (s && condition(s)) return s;
			s = GetSlot(slot.x + 1, slot.y - 1);
			if (s && condition(s)) return s;
			s = GetSlot(slot.x - 1, slot.y + 1);
			if (s && condition(s)) return s;

			return null;
		}

		public void ApplySlotsAround(Slot slot, Action<Slot > action) {
			Slot s = GetSlot(slot.x + 1, slot.y);
			if (s) action(s);
			s = GetSlot(slot.x - 1, slot.y);
			if (s) action(s);
			s = GetSlot(slot.x, slot.y + 1);
			if (s) action(s);
			s = GetSlot(slot.x, slot.y - 1) ;
			if (s) action(s);

			s = GetSlot(slot.x + 1, slot.y + 1);
			if (s) action(s);
			s = GetSlot(slot.x - 1, slot.y - 1);
			if (s) action(s);
			s = GetSlot(slot.x + 1, slot.y - 1);
			if (s) action(s);
			s = GetSlot(slot.x - 1, slot.y + 1);
			if (s) action(s);

		}

		public bool IsAnyNearSlot(Slot slot, Predicate<Slot> condition) {
			if (slot.leftSlot != null && condition(slot.leftSlot)) return true;
			if (slot.rightSlot != null && condition(slot.rightSlot)) return true;
			if (slot.topSlot != null && condition(slot.topSlot)) return true;
			if (slot.bottomSlot != null && condition(slot.bottomSlot)) return true;
			return false;
		}

		public bool IsAnyNearSlotHasChip(Slot slot) {
			if (slot.leftSlot != null && slot.leftSlot.GetChip() != null) return true;
			if (slot.rightSlot != null && slot.rightSlot.GetChip() != null) return true;
			if (slot.topSlot != null && slot.topSlot.GetChip() != null) return true;
			if (slot.bottomSlot != null && slot.bottomSlot.GetChip() != null) return true;
			return false;
		}

		/// <summary>
		/// Both cells must have slots. Equal chip ids block the swap unless powerup is set. Both
		/// slots must hold chips, neither chip may be LockSwap, and neither slot may be locked.
		/// </summary>
		public bool CanMakeSwap(int fromX, int fromY, int toX, int toY, bool powerup = false) {
			if (!field.slots[fromX, fromY]) return false;
			if (!field.slots[toX, toY]) return false;
			if (!powerup && field.chips[fromX, fromY] == field.chips[toX, toY]) return false;

			Slot s1 = GetSlot(fromX, fromY);
			Slot s2 = GetSlot(toX, toY);
			Chip c1 = s1.GetChip();
			Chip c2 = s2.GetChip();

			if (!c1 || !c2) return false;
			if (c1.LockSwap || c2.LockSwap) return false;

			if (s1.locked || s2.locked) return false;

			return true;
		}

		public bool IsSlotLocked(Slot slot, bool withoutTransporters = false) {
			if(slot.locked) {
				return true;
			}
			if (slot.LockReplace) {
				return true;
			}
			// Transporter slots count as locked only when withoutTransporters is set.
			if(withoutTransporters && slot.GetSubstrate<Transporter>()) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Needs a chip that is not matching and not LockReplace. With berry set, the chip must
		/// also be a Berry.
		/// </summary>
		public bool CanReplaceChip(Slot slot, bool berry = false, bool withoutTransporters = false) {
			if(IsSlotLocked(slot, withoutTransporters)) {
				return false;
			}
			Chip c = slot.GetChip();
			if (slot.LockReplace || !c  || c.LockReplace || c.matching) return false;
			if (berry && !(c is Berry)) return false;
			return true;
		}

		/// <summary>
		/// Unlike CanReplaceChip, an empty slot passes. Chips that are collapsing into a powerup
		/// are refused.
		/// </summary>
		public bool CanSetChip(Slot slot, bool berry = false, bool withoutTransporters = false) {
			if (IsSlotLocked(slot, withoutTransporters)) {
				return false;
			}
			Chip c = slot.GetChip();
			if (c) {
				if (c.LockReplace || c.matching || c.collapseToPowerup) return false;
				if (berry && !(c is Berry)) return false;
			}
			return true;
		}

		public bool IsChipFree(Slot slot, bool berry = false, bool withoutTransporters = false, bool checkLockMove = true) {
			if (IsSlotLocked(slot, withoutTransporters)) {
				return false;
			}
			Chip c = slot.GetChip();
			// checkLockMove false lets LockSwap chips count as free.
			if (!c || c.matching || (checkLockMove && c.LockSwap)) return false;
			if (berry && !(c is Berry)) return false;
			return true;
		}

		/// <summary>
		/// True when at least one orthogonal neighbour is unlocked and holds a non-Juice chip that
		/// is neither LockSwap nor matching.
		/// </summary>
		public bool IsRainbowCanSwap(Slot slot) {
			if (IsSlotLocked(slot)) return false;
			if (slot.topSlot && !IsSlotLocked(slot.topSlot)) {
				Chip c = slot.topSlot.GetChip();
				if (c && !c.LockSwap && !c.matching && !(c is Juice)) {
					return true;
				}
			}
			if (slot.bottomSlot &&!IsSlotLocked(slot.bottomSlot)) {
				Chip c = slot.bottomSlot.GetChip();
				if (c && !c.LockSwap && !c.matching && !(c is Juice)) {
					return true;
				}
			}
			if (slot.leftSlot &&!IsSlotLocked(slot.leftSlot)) {
				Chip c = slot.leftSlot.GetChip();
				if (c && !c.LockSwap && !c.matching && !(c is Juice)) {
					return true;
				}
			}
			if (slot.rightSlot &&!IsSlotLocked(slot.rightSlot)) {
				Chip c = slot.rightSlot.GetChip();
				if (c && !c.LockSwap && !c.matching && !(c is Juice)) {
					return true;
				}
			}
			return false;
		}

		public Slot GetSlot(int x, int y) {
			// field.GetSlot decides whether a slot exists, and only then is the grid read.
			if (field.GetSlot(x, y)) return slots[x, y];
			return null;
		}

		/// <summary>
		/// Each map row is an (dx, dy) offset. Example: at (0, 5), the map {{0,0},{1,0},{-1,0}}
		/// yields (0,5) and (1,5), while (-1,5) is off the grid and skipped. Holes are skipped as
		/// well.
		/// </summary>
		public List<Slot > GetSlotsForMap(int x, int y, int[,] map) {
			int i;
			int width = field.width, height = field.height;
			int offsetCount = map.GetLength(0);
			List<Slot> slotList = new List<Slot>();
			Slot sl;
			for (i = 0; i < offsetCount; i++) {
				if ((0 <= x + map[i, 0] && x + map[i, 0] < width) && (0 <= y + map[i, 1] && y + map[i, 1] < height)) {
					sl = slots[x + map[i, 0], y + map[i, 1]];
					if(sl) slotList.Add(sl);
				}
			}
			return slotList;
		}

		/// <summary>
		/// Turns the side into a unit offset through Utils. Returns null when no slot lies there.
		/// </summary>
		public Slot GetNearSlot(int x, int y, Side side) {
			int dx, dy;
			dx = Utils.SideOffsetX(side);
			dy = Utils.SideOffsetY(side);
			return GetSlot(x + dx, y + dy);
		}

		#endregion
	}
}
