/// <summary>
/// Unlocks a pet animal from the magic box, records it in analytics, creates its character and
/// unlocks its default skin. Both eligibility checks pass only while no character with the animal
/// id exists yet.
/// </summary>
public class SimpleAnimalReward : BaseReward
{
    public string AnimalId { get; private set; }

    public SimpleAnimalReward(string animalId) : base(1, RewardType.Animal)
    {
        AnimalId = animalId;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        var animalById = GameController.Instance.MagicBox.GetPetAnimalByName(AnimalId);
        if (animalById != null)
        {
            animalById.Locked = false;
            AnalyticsController.Instance.TrackChallangePetUnlocked(AnimalId);
            // The character is created before the default skin is unlocked.
            GameController.Instance.MyPets.UnlockPetAndCreateCharacter(animalById, false);
            GameController.Instance.MyPets.UnlockDefaultSkin(animalById);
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
        // Shared under PetUnlocked and keyed by the animal id.
        return new SocialShareData(SocialShareType.PetUnlocked, AnimalId);
    }
}
