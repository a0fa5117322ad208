/*
 * Holds the pools of board pieces and visual effects, built from prefab references set in the
 * Unity inspector. Init runs through the singleton base and makes sure a container transform
 * exists under this object. InitPools then creates one UnityPool per prototype. Each pool gets the
 * container and a factory that instantiates the prefab and fetches the needed component. Precache
 * calls Cache on a subset of those pools with fixed counts. ClearPools empties the list and
 * dictionary collections and destroys everything under the container, and every pool property
 * stays null until InitPools has run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// A single shared instance comes through the MonoSingleton base. Several prototype lists must
    /// hold at least as many entries as InitPools indexes.
    /// </summary>
    public class PoolManager : MonoSingleton<PoolManager>
    {
        /// <summary>
        /// Passed to every pool, and created by Init if left unassigned. ClearPools destroys all of
        /// its children.
        /// </summary>
        public Transform container;
        
        [Header("Task Sprites:")]
        public TaskSprite[] TaskSprites;

        #region PROTOTYPES

        /// <summary>
        /// Berry_Prototypes needs at least seven entries: indices 0 to 5 back Berry0 to Berry5, and
        /// index 6 backs Berry10.
        /// </summary>
        [Header("Prototypes:")]

        public List<GameObject> Berry_Prototypes;
        public GameObject SwapChip_Prototype;
        public GameObject PokeChip_Prototype;
        public GameObject BombRocket_Prototype;
        public GameObject CollectChip_Prototype;
        public GameObject CollectRollerChip_Prototype;
        /// <summary>
        /// Each entry is keyed in CollectChip_Pools by its GameObject name, so names must be
        /// distinct.
        /// </summary>
        public List<GameObject> CollectChip_Prototypes;
        /// <summary>
        /// Needs at least eight entries, since InitPools reads indices 0 to 7.
        /// </summary>
        public List<GameObject> BerryCrushEffect_Prototypes;
        /// <summary>
        /// Only the first two entries are read.
        /// </summary>
        public List<GameObject> GrassCrushEffect_Prototypes;
        /// <summary>
        /// Each entry supplies both the prefab and the dictionary key for BombCrushEffect_Pools. A
        /// repeated name makes InitPools throw at Dictionary.Add.
        /// </summary>
        public List<PoolPrototype> BombCrushEffect_Prototypes;
        /// <summary>
        /// Only the first five entries are read, becoming pools BombBlotR0 to BombBlotR4.
        /// </summary>
        public List<GameObject> BombBlotEffect_Prototypes;
        public GameObject BombAppearEffect_Prototype;
        public GameObject BombEmergenceEffect_Prototype;
        public GameObject RainbowCrushEffect_Prototype;
        public GameObject RainbowMixCrushEffect_Prototype;
        public GameObject RainbowFlyCrushEffect_Prototype;
        public GameObject RainbowChipsDefeatEffect_Prototype;
        public GameObject RainbowLightning_Prototype;
        public GameObject LockCrushEffect_Prototype;
        public GameObject FruitBoxCrushEffect_Prototype;
        public GameObject IceCrushEffect_Prototype;
        public GameObject BlockCrushEffect_Prototype;
        public GameObject StoneCrushEffect_Prototype;
        public GameObject HoneyCrushEffect_Prototype;
        public GameObject BottleCrushEffect_Prototype;
        public GameObject SoilCrushEffect_Prototype;
        public GameObject ColorBoxCrushEffect_Prototype;
        public GameObject BombcornCrushEffect_Prototype;
        /// <summary>
        /// Backs CornDebrisEffect_Pool, whose name differs from this field's.
        /// </summary>
        public GameObject BombcornDebrisEffect_Prototype;
        public GameObject HammerBoosterEffect_Prototype;
        public GameObject HammerBoosterCrushEffect_Prototype;
        public GameObject RocketCrushEffect_Prototype;
        public GameObject FlyCoin_Prototype;
        public GameObject FlyToy_Prototype;
        public GameObject FlyEnergy_Prototype;
        public GameObject FlyHoney_Prototype;
        public GameObject FlyParticle_Prototype;
        public GameObject FlyLadybug_Prototype;
        public GameObject BombCollect_Prototype;
        public GameObject GroundCoin_Prototype;
        /// <summary>
        /// The last entry's pool is named CollectLizard10, and the others by their index.
        /// </summary>
        public GameObject[] CollectLizard_Prototypes;
        public GameObject[] Block_Effects_Prototypes;
        #endregion

        #region POOLS

        /// <summary>
        /// After InitPools this holds seven pools. Position 6 holds the prototype-6 berry named
        /// Berry10, so a list position is not the number in the pool name.
        /// </summary>
        public List<UnityPool<Berry>> Berry_Pools { get; protected set; }
        public UnityPool<EffectBase> CollectChip_Pool { get; protected set; }
        public UnityPool<EffectBase> CollectRollerChip_Pool { get; protected set; }
        /// <summary>
        /// Keyed by the GameObject name of each CollectChip_Prototypes entry.
        /// </summary>
        public Dictionary<string, UnityPool<EffectBase>> CollectChip_Pools { get; protected set; }
        /// <summary>
        /// Eight pools: positions 0 to 6 are named BerryCrush0 to BerryCrush6, and position 7 is
        /// named BerryCrush10.
        /// </summary>
        public List<UnityPool<ParticleEffectBase>> BerryCrushEffect_Pools { get; protected set; }
        public List<UnityPool<ParticleEffectBase>> GrassCrushEffect_Pools { get; protected set; }
        public UnityPool<ParticleEffectBase> SwapChip_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> PokeChip_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> BombRocket_Pool { get; protected set; }
        /// <summary>
        /// Keyed by PoolPrototype.name.
        /// </summary>
        public Dictionary<string, UnityPool<ParticleEffectBase>> BombCrushEffect_Pools { get; protected set; }
        public List<UnityPool<ParticleEffectBase>> BombBlotEffect_Pools { get; protected set; }
        public UnityPool<ParticleEffectBase> BombAppearEffect_Pool { get; protected set; }
        public UnityPool<EffectBase> BombEmergenceEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> RainbowCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> RainbowMixCrushEffect_Pool { get; protected set; }
        public UnityPool<EffectBase> RainbowFlyCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> RainbowChipsDefeatEffect_Pool { get; protected set; }
        public UnityPool<SmoothLightning> RainbowLightning_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> LockCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> FruitBoxCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> IceCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> BlockCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> StoneCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> HoneyCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> BottleCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> SoilCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> ColorBoxCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> BombcornCrushEffect_Pool { get; protected set; }
        public UnityPool<EffectBase> CornDebrisEffect_Pool { get; protected set; }
        public UnityPool<EffectBase> HammerBoosterEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> HammerBoosterCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> RocketCrushEffect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> FlyCoin_Pool { get; protected set; }
        public UnityPool<EffectBase> FlyToy_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> FlyEnergy_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> FlyHoney_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> FlyParticle_Pool { get; protected set; }
        public UnityPool<EffectBase> FlyLadybug_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> BombCollect_Pool { get; protected set; }
        public UnityPool<ParticleEffectBase> GroundCoin_Pool { get; protected set; }
        public List<UnityPool<EffectBase>> CollectLizard_Pools { get; protected set; }
        public List<UnityPool<ParticleEffectBase>> Block_Effects_Pools { get; protected set; }

        #endregion

        #region UNITY

        /// <summary>
        /// If no container was assigned in the inspector, this creates a GameObject named Pools and
        /// attaches it as a child. Passing false to SetParent keeps its local position, rotation
        /// and scale as created, rather than adjusting them to preserve world placement.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            if (container == null)
            {
                var cont = new GameObject("Pools");
                container = cont.transform;
                container.SetParent(transform, false);
            }
        }

        #endregion

        #region LOGIC

        /// <summary>
        /// Builds every pool from the prototype fields, replacing whatever collections the
        /// properties held before. The factory lambdas are only stored, so a null prefab, a missing
        /// component, or an index read inside a lambda (such as Berry_Prototypes[6]) fails only
        /// when that pool first creates an instance. Indexes read outside a lambda fail at once.
        /// </summary>
        public void InitPools()
        {
            Berry_Pools = new List<UnityPool<Berry>>();
            for (int i = 0; i < 6; i++)
            {
                // Copies the loop counter because a for-loop variable is shared across iterations.
                // A lambda capturing i directly would see its final value of 6 in every pool. The
                // name argument can use i because it is evaluated now.
                int id = i;
                Berry_Pools.Add(new UnityPool<Berry>(() => Instantiate(Berry_Prototypes[id]).GetComponent<Berry>(), container, "Berry" + i));
            }
            // Built outside the loop so the seventh pool reads prototype index 6 but takes the
            // name Berry10.
            Berry_Pools.Add(new UnityPool<Berry>(() => Instantiate(Berry_Prototypes[6]).GetComponent<Berry>(), container, "Berry" + 10));
            
            CollectChip_Pool = new UnityPool<EffectBase>(() => Instantiate(CollectChip_Prototype).GetComponent<EffectBase>(), container, "CollectChip");
            CollectRollerChip_Pool = new UnityPool<EffectBase>(() => Instantiate(CollectRollerChip_Prototype).GetComponent<EffectBase>(), container, "CollectRollerChip");
            CollectChip_Pools = new Dictionary<string, UnityPool<EffectBase>>();
            for (int i = 0; i < CollectChip_Prototypes.Count; i++)
            {
                // Declared inside the loop body, so each lambda captures its own prefab.
                GameObject prototype = CollectChip_Prototypes[i];
                var pool = new UnityPool<EffectBase>(() => Instantiate(prototype).GetComponent<EffectBase>(), container, prototype.gameObject.name);
                // Dictionary.Add throws ArgumentException on a repeated GameObject name, stopping
                // the rest of InitPools.
                CollectChip_Pools.Add(prototype.gameObject.name, pool);
            }
            
            // All six collections are allocated here. The shared loop below and the later lizard
            // and block loops fill them.
            BerryCrushEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            GrassCrushEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            BombCrushEffect_Pools = new Dictionary<string, UnityPool<ParticleEffectBase>>();
            BombBlotEffect_Pools = new List<UnityPool<ParticleEffectBase>>();
            CollectLizard_Pools = new List<UnityPool<EffectBase>>();
            Block_Effects_Pools = new List<UnityPool<ParticleEffectBase>>();
            // One loop fills three lists of different lengths. With i running from 0 to 6, berry
            // crush gets seven pools, grass crush only i 0 and 1, and bomb blot i 0 to 4.
            for (int i = 0; i < 7; i++)
            {
                int id = i;
                BerryCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(BerryCrushEffect_Prototypes[id]).GetComponent<ParticleEffectBase>(), container, "BerryCrush" + i));
                // Grass crush pools get no name argument.
                if (i < 2) GrassCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(GrassCrushEffect_Prototypes[id]).GetComponent<ParticleEffectBase>(), container));
                if (i < 5) BombBlotEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(BombBlotEffect_Prototypes[id]).GetComponent<ParticleEffectBase>(), container, "BombBlotR" + i));
            }
            // The eighth berry crush pool reads prototype index 7 and is named BerryCrush10,
            // matching the Berry10 pattern above.
            BerryCrushEffect_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(BerryCrushEffect_Prototypes[7]).GetComponent<ParticleEffectBase>(), container, "BerryCrush" + 10));
            for (int i = 0; i < BombCrushEffect_Prototypes.Count; i++)
            {
                PoolPrototype prot = BombCrushEffect_Prototypes[i];
                GameObject prototype = prot.prototype;
                // prototype is a fresh local each iteration, so each lambda keeps its own prefab.
                // The entry's name is read immediately and is also the dictionary key.
                var pool = new UnityPool<ParticleEffectBase>(() => Instantiate(prototype).GetComponent<ParticleEffectBase>(), container, BombCrushEffect_Prototypes[i].name);
                BombCrushEffect_Pools.Add(BombCrushEffect_Prototypes[i].name, pool);
            }
            BombAppearEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BombAppearEffect_Prototype).GetComponent<ParticleEffectBase>(), container, "BombAppear");
            BombEmergenceEffect_Pool = new UnityPool<EffectBase>(() => Instantiate(BombEmergenceEffect_Prototype).GetComponent<EffectBase>(), container, "BombEmergence");
            RainbowCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(RainbowCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, "RainbowCrush");
            RainbowMixCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(RainbowMixCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container, "RainbowMixCrush");
            RainbowFlyCrushEffect_Pool = new UnityPool<EffectBase>(() => Instantiate(RainbowFlyCrushEffect_Prototype).GetComponent<EffectBase>(), container, "RainbowFlyCrush");
            RainbowChipsDefeatEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(RainbowChipsDefeatEffect_Prototype).GetComponent<ParticleEffectBase>(), container, "RainbowChipsDefeat");
            RainbowLightning_Pool = new UnityPool<SmoothLightning>(() => Instantiate(RainbowLightning_Prototype).GetComponent<SmoothLightning>(), container, "RainbowLightning");
            // This group of pools passes no name to the UnityPool constructor.
            SwapChip_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(SwapChip_Prototype).GetComponent<ParticleEffectBase>(), container);
            PokeChip_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(PokeChip_Prototype).GetComponent<ParticleEffectBase>(), container);
            BombRocket_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BombRocket_Prototype).GetComponent<ParticleEffectBase>(), container);
            LockCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(LockCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            IceCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(IceCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            BlockCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BlockCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            StoneCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(StoneCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            HoneyCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(HoneyCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            BottleCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BottleCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            SoilCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(SoilCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            ColorBoxCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(ColorBoxCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            BombcornCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BombcornCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            CornDebrisEffect_Pool = new UnityPool<EffectBase>(() => Instantiate(BombcornDebrisEffect_Prototype).GetComponent<EffectBase>(), container);
            HammerBoosterEffect_Pool = new UnityPool<EffectBase>(() => Instantiate(HammerBoosterEffect_Prototype).GetComponent<EffectBase>(), container);
            HammerBoosterCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(HammerBoosterCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            FruitBoxCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FruitBoxCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            RocketCrushEffect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(RocketCrushEffect_Prototype).GetComponent<ParticleEffectBase>(), container);
            FlyCoin_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FlyCoin_Prototype).GetComponent<ParticleEffectBase>(), container, "FlyCoin");
            FlyToy_Pool = new UnityPool<EffectBase>(() => Instantiate(FlyToy_Prototype).GetComponent<EffectBase>(), container, "FlyToy");
            FlyEnergy_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FlyEnergy_Prototype).GetComponent<ParticleEffectBase>(), container, "FlyEnergy");
            FlyHoney_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FlyHoney_Prototype).GetComponent<ParticleEffectBase>(), container, "FlyHoney");
            FlyParticle_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(FlyParticle_Prototype).GetComponent<ParticleEffectBase>(), container, "FlyParticle");
            FlyLadybug_Pool = new UnityPool<EffectBase>(() => Instantiate(FlyLadybug_Prototype).GetComponent<EffectBase>(), container, "FlyLadybug");
            BombCollect_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(BombCollect_Prototype).GetComponent<ParticleEffectBase>(), container, "BombCollect");
            GroundCoin_Pool = new UnityPool<ParticleEffectBase>(() => Instantiate(GroundCoin_Prototype).GetComponent<ParticleEffectBase>(), container, "GroundCoin");

            for (int i = 0; i < CollectLizard_Prototypes.Length; i++)
            {
                GameObject go = CollectLizard_Prototypes[i];
                // The name is computed at once. With four prototypes the pools are CollectLizard0,
                // CollectLizard1, CollectLizard2 and CollectLizard10. With one prototype the only
                // pool is CollectLizard10, because index 0 is already the last.
                CollectLizard_Pools.Add(new UnityPool<EffectBase>(() => Instantiate(go).GetComponent<EffectBase>(), container, "CollectLizard" + (i >= CollectLizard_Prototypes.Length - 1 ? 10 : i)));
            }
            for (int i = 0; i < Block_Effects_Prototypes.Length; i++)
            {
                GameObject go = Block_Effects_Prototypes[i];
                // go is a per-iteration local, so each factory keeps its own prefab. Names run
                // Block_Effects0 upward by index.
                Block_Effects_Pools.Add(new UnityPool<ParticleEffectBase>(() => Instantiate(go).GetComponent<ParticleEffectBase>(), container, "Block_Effects" + i));
            }
        }
        /// <summary>
        /// Calls Cache on a subset of pools with fixed counts. It reads the pool properties
        /// directly, so InitPools must have run first or this throws NullReferenceException. Pools
        /// not listed here are left as InitPools made them.
        /// </summary>
        public void Precache()
        {
            // Each of the eight berry crush pools gets 10, eighty requested in total.
            for (int i = 0; i < BerryCrushEffect_Pools.Count; i++)
            {
                BerryCrushEffect_Pools[i].Cache(10);
            }
            // Every bomb crush pool gets 3, whatever its key.
            foreach (var pool in BombCrushEffect_Pools.Values)
            {
                pool.Cache(3);
            }
            CollectChip_Pool.Cache(10);
            BombAppearEffect_Pool.Cache(6);
            RainbowCrushEffect_Pool.Cache(2);
            RainbowMixCrushEffect_Pool.Cache(1);
            RainbowChipsDefeatEffect_Pool.Cache(10);
            RainbowLightning_Pool.Cache(15);
            // Every keyed collect-chip pool gets 10, on top of the 10 for CollectChip_Pool above.
            foreach (var pool in CollectChip_Pools.Values)
            {
                pool.Cache(10);
            }
        }
        
        /// <summary>
        /// Empties the seven list and dictionary collections named below, so they hold no pools
        /// until InitPools runs again. It then destroys every child of the container. The
        /// single-pool properties and CollectChip_Pools are not touched here. InitPools assigns new
        /// instances to all of them.
        /// </summary>
        public void ClearPools()
        {
            Berry_Pools.Clear();
            BerryCrushEffect_Pools.Clear();
            GrassCrushEffect_Pools.Clear();
            BombCrushEffect_Pools.Clear();
            BombBlotEffect_Pools.Clear();
            CollectLizard_Pools.Clear();
            Block_Effects_Pools.Clear();
            // Unity's Destroy takes effect at the end of the frame, so enumerating the container's
            // children while destroying them visits each child once.
            foreach (Transform child in container)
            {
                Destroy(child.gameObject);
            }
        }

        #endregion
    }
}
