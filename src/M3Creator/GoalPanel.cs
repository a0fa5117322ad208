using System.Collections.Generic;
using UnityEngine;

namespace M3Creator
{
    /// <summary>
    /// The level's goals: entries made from the goal templates, at most one per element name.
    /// </summary>
    public class GoalPanel : MonoBehaviour
    {
        [SerializeField]
        private Transform _content;

        public List<Goal> goals = new List<Goal>();

        /// <summary>
        /// A new entry from the template, or null when the panel already has a goal of that element name.
        /// </summary>
        public Goal AddGoal(Goal template)
        {
            if (goals.Exists(x => x.elementName == template.elementName))
            {
                return null;
            }
            Goal goal = Instantiate(template, _content);
            goal.name = template.elementName;
            goals.Add(goal);
            return goal;
        }

        public void ClearAllGoals()
        {
            foreach (Goal goal in goals)
            {
                Destroy(goal.gameObject);
            }
            goals.Clear();
        }
    }
}
