/*
 * Reward that unlocks one pet by id. It marks the pet unlocked and tracks analytics at once, then
 * waits for the garden to load before creating the character and the default skin. Daily
 * challenges and the roulette may grant it only while no character with that id exists.
 */
using Assets.Scripts.Core;

public class AnimalReward : BaseReward
{
    public string AnimalId { get; private set; }

    /// <summary>
    /// The amount is fixed at 1, so the inherited GetUIText returns an empty string for this
    /// reward.
    /// </summary>
    public AnimalReward(string animalId) : base(1, RewardType.Animal) { AnimalId = animalId; }

    public override string GetUIPrefabName()
    {
        return string.Empty;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        var pet = GameController.Instance.MagicBox.GetPetAnimalByName(AnimalId);
        // An unknown id does nothing: there is no unlock, no analytics and no deferred action.
        if (pet != null)
        {
            pet.Locked = false;
            AnalyticsController.Instance.TrackChallangePetUnlocked(AnimalId);

            GameController.Instance.AddActionOnGardenLoadOrInvoke(() =>
            {
                ApplyReward(pet);
            });
        }
    }

    public override bool IsReceivableFromDCh()
    {
        return GameController.Instance.Characters.GetCharacterByName(AnimalId) == null;
    }

    public override bool IsReceivableFromRoulette()
    {
        return GameController.Instance.Characters.GetCharacterByName(AnimalId) == null;
    }

    public override string GetAnalyticsName()
    {
        return string.Format("animal_{0}", AnimalId);
    }

    public override SocialShareData GetSocialShareData()
    {
        return new SocialShareData(SocialShareType.PetUnlocked, AnimalId);
    }

    private void ApplyReward(AnimalCollectionElement pet)
    {
        GameController.Instance.MyPets.UnlockPetAndCreateCharacter(pet, false);
        GameController.Instance.MyPets.UnlockDefaultSkin(pet);

        // The magic-box step runs only when the FUE flag check on the daily-challenge history
        // returns false.
        if (!FueUtils.CheckFUEFlags(StorageController.Instance.DCHistory.FUEStep, DailyChallengeSystem.FUEsStep.None, DailyChallengeSystem.FUEsStep.WonDc))
        {
            OpenMagicBox();
        }
        // Queued on the garden events queue after the pet and skin are unlocked, rather than run
        // here.
        GameController.Instance.GardenSceneGameEventsQueue.Enqueue(new RunZeroQuestsGameEvent());
    }

    private void OpenMagicBox()
    {
        UnityEngine.Debug.LogError("MAGIC BOX HAS BEEN DISABLED");
    }
}
