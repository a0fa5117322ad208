/// <summary>
/// Stores InvitationHistory under its short keys.
/// </summary>
public class InvitationHistorySerializer : ExtendedSaveItemSerializer<InvitationHistory>
{
}//EndOfclass
