/// <summary>
/// Unlocks a pet skin in the magic box and, if the player already has that pet as a character, puts
/// the skin on it. Roulette eligibility needs both the pet character and a skin that is still
/// locked, while receiving unlocks the skin even when the pet is absent.
/// </summary>
public class PetSkinReward : BaseReward
{
    private string _petName;
    private string _skinId;

    public PetSkinReward(string petName, string skinId) : base(1, RewardType.PetSkin)
    {
        _petName = petName;
        _skinId = skinId;
    }

    public override bool IsReceivableFromRoulette()
    {
        var characterById = GameController.Instance.Characters.GetCharacterByName(_petName);
        if (characterById == null)
        {
            return false;
        }
        var petSkinById = GameController.Instance.MagicBox.GetPetSkinById(_skinId);
        // A skin that is already unlocked, or that the magic box does not know, yields false.
        return petSkinById != null && petSkinById.Locked;
    }

    public override void ReceiveReward(RecieveRewardData recieveData = default(RecieveRewardData))
    {
        var petSkinById = GameController.Instance.MagicBox.GetPetSkinById(_skinId);
        if (petSkinById != null)
        {
            petSkinById.Locked = false;
            // The skin is put on the pet only once the player has the pet.
            var characterById = GameController.Instance.Characters.GetCharacterByName(_petName);
            if (characterById != null)
                characterById.SetCharacterSkin(_skinId);
        }
    }

    public override string GetAnalyticsName()
    {
        return string.Format("pet_skin_{0}_{1}", _petName, _skinId);
    }
}
