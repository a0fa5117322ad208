/*
 * An event part that, when PlayCutScene is called, starts the quest named in its serialized field.
 */
using Assets.Scripts.Quests;
using UnityEngine;

public class CutScenePart : EventPart
{
    [SerializeField]
    private string _questIdToStart;

    public override void OnInit()
    {
        
    }

    public void PlayCutScene()
    {
        if (!string.IsNullOrEmpty(_questIdToStart))
        {
            Quest quest = QuestSystem.Instance.GetQuestByName(_questIdToStart);

            // A name with no matching quest does nothing.
            if (quest != null)
                quest.Start(false, true, false);
        }
    }
}
