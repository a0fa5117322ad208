using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace M3Creator
{
    /// <summary>
    /// One cell of the editor grid: whether it exists, whether chips are born in it, and its tiles: at
    /// most one chip, abilities by id, and substrates. A click on it goes to M3CreatorController.
    /// </summary>
    public class Cell : MonoBehaviour
    {
        [SerializeField]
        private GameObject _selectFrame;

        public List<BaseSubstrate> substrates = new List<BaseSubstrate>();
        public Dictionary<int, BaseAbility> abilities = new Dictionary<int, BaseAbility>();

        private BaseChip _chip;

        public bool isCellActive { get; private set; } = true;
        public bool isCellBirth { get; private set; }

        public void Initialize()
        {
            GetComponent<Button>().onClick.AddListener(() => M3CreatorController.Instance.OnCellPointerClick(this));
            Select(false);
        }

        public void Select(bool selected)
        {
            _selectFrame.SetActive(selected);
        }

        public BaseChip GetChip()
        {
            return _chip;
        }

        public BaseAbility GetAbilityById(int abilityId)
        {
            BaseAbility ability;
            return abilities.TryGetValue(abilityId, out ability) ? ability : null;
        }

        public BaseSubstrate GetSubstrateById(int substrateId)
        {
            return substrates.Find(x => x.id == substrateId);
        }

        /// <summary>
        /// The new chip replaces the old one with its abilities. An inactive cell takes no chip.
        /// </summary>
        public BaseChip AddNewChipToCell(BaseChip origin)
        {
            if (origin == null || !isCellActive)
            {
                return null;
            }
            RemoveChip();
            return _chip = BaseTile.Spawn(origin, transform);
        }

        /// <summary>
        /// An ability that sits on chips goes onto the chip when the cell has one, else onto the cell,
        /// replacing the ability of the same id there.
        /// </summary>
        public BaseAbility AddNewAbilityToCell(BaseAbility origin)
        {
            if (origin == null)
            {
                return null;
            }
            if (origin.onChip && _chip != null)
            {
                return _chip.AddAbility(origin);
            }
            BaseAbility old = GetAbilityById(origin.id);
            if (old != null)
            {
                Destroy(old.gameObject);
            }
            return abilities[origin.id] = BaseTile.Spawn(origin, transform);
        }

        /// <summary>
        /// Replaces the substrate of the same id. An inactive cell takes no substrate.
        /// </summary>
        public BaseSubstrate AddNewSubstrateToCell(BaseSubstrate origin)
        {
            if (origin == null || !isCellActive)
            {
                return null;
            }
            BaseSubstrate old = GetSubstrateById(origin.id);
            if (old != null)
            {
                substrates.Remove(old);
                Destroy(old.gameObject);
            }
            BaseSubstrate substrate = BaseTile.Spawn(origin, transform);
            substrates.Add(substrate);
            return substrate;
        }

        /// <summary>
        /// Back to a fresh cell: active, not a birth cell, no tiles.
        /// </summary>
        public void ClearCell()
        {
            ActivateCell(false);
            foreach (BaseAbility ability in abilities.Values)
            {
                Destroy(ability.gameObject);
            }
            abilities.Clear();
            ActivateCell(true);
        }

        /// <summary>
        /// A cell switched off loses its chip, substrates and birth; only its abilities stay.
        /// </summary>
        public void ActivateCell(bool active)
        {
            isCellActive = active;
            if (!active)
            {
                RemoveChip();
                foreach (BaseSubstrate substrate in substrates)
                {
                    Destroy(substrate.gameObject);
                }
                substrates.Clear();
                isCellBirth = false;
            }
        }

        public void SetCellBirth(bool birth)
        {
            isCellBirth = birth && isCellActive;
        }

        /// <summary>
        /// Switches an active cell off, and an inactive one back on.
        /// </summary>
        public void TryDisableCell()
        {
            ActivateCell(!isCellActive);
        }

        /// <summary>
        /// Whether a point in the editor canvas's local space falls inside this cell's rectangle.
        /// </summary>
        public bool CheckCellForClick(Vector2 canvasPoint)
        {
            RectTransform canvas = M3CreatorController.Instance.GetCanvasRect();
            Vector3 local = transform.InverseTransformPoint(canvas.TransformPoint(canvasPoint));
            return GetComponent<RectTransform>().rect.Contains(local);
        }

        private void RemoveChip()
        {
            if (_chip != null)
            {
                Destroy(_chip.gameObject);
                _chip = null;
            }
        }
    }
}
