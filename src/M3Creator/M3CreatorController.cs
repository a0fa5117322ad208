/*
 * Builds and owns the editor grid and routes pointer input to cells and panels. Awake publishes
 * the component as Instance and Start creates a width by height array of Cell instances laid out
 * on the canvas, so callers such as LevelCreator need Start to have run before reading the field.
 * A chosen tile prototype is kept between clicks, so each clicked cell receives that tile until
 * ClearSelection resets it. Holding the left button opens the info panel for the cell under the
 * pointer, and while a panel is open holds are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3Creator
{
    public class M3CreatorController : MonoBehaviour
    {
        private const string CELL = "Cell_";
        private const string BOTTOM_LINE = "_";

        public static M3CreatorController Instance { get; private set; }

        [SerializeField]
        private int _fieldSizeX;
        [SerializeField]
        private int _fieldSizeY;
        [SerializeField]
        private SelectionPanel chosePanel;
        [SerializeField]
        private CellInfoPanel _infoPanel;
        [SerializeField]
        private GoalPanel _goalsPanel;
        [SerializeField]
        private Cell _cellPrefab = default;
        [SerializeField]
        private RectTransform _canvasRect;

        /// <summary>
        /// Indexed [x, y] with y = 0 at the bottom of the layout, since local y grows with y.
        /// </summary>
        private Cell[,] _slots;
        private Cell _currentSelected;
        /// <summary>
        /// Prototype chosen in the selection panel; while set, each clicked cell has this tile
        /// added.
        /// </summary>
        private BaseTile _bTileOrigin;
        private float _pressedTime;

        [SerializeField]
        private float _longPressTime = 0.5f;

        /// <summary>
        /// Cells are _uiCoef units apart, offset by the pivot fix values: cell (2, 3) sits at
        /// (-300, -100).
        /// </summary>
        private int _uiCoef = 100;
        private int _pivotFixX = -500;
        private int _pivotFixY = -400;

        private void Awake()
        {
            Instance = this;
        }
        void Start()
        {
            PrepareField();
        }

        /// <summary>
        /// The press time is taken on mouse down and ProcessLeftClick runs once the button is held
        /// longer than _longPressTime. ProcessLeftClick resets the press time, so with no cell hit
        /// it repeats every _longPressTime while held; a hit opens the info panel, which stops
        /// further checks.
        /// </summary>
        private void Update()
        {
            if (!IsSomePanelOpened())
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _pressedTime = Time.time;
                }
                if (Input.GetMouseButton(0) && ((Time.time - _pressedTime) > _longPressTime))
                {
                    ProcessLeftClick();
                }
            }
        }

        private void PrepareField()
        {
            _slots = new Cell[_fieldSizeX, _fieldSizeY];

            for (int x = 0; x < _fieldSizeX; x++)
            {
                for (int y = 0; y < _fieldSizeY; y++)
                {
                    _slots[x, y] = GetNewCell(x, y);
                    _slots[x, y].Initialize();
                }
            }
        }

        internal Cell[,] GetField()
        {
            return _slots;
        }

        Cell GetNewCell(int x, int y)
        {
            Cell newCell = Instantiate(_cellPrefab);
            newCell.name = CELL + x + BOTTOM_LINE + y;
            RectTransform rt = newCell.GetComponent<RectTransform>();
            rt.SetParent(transform);
            rt.localPosition = new Vector3(_pivotFixX + x * _uiCoef, _pivotFixY + y * _uiCoef, 0);
            rt.localScale = Vector3.one;
            return newCell;
        }

        public Cell GetSelectedCell()
        {
            return _currentSelected;
        }

        /// <summary>
        /// Deselects the previous cell before selecting the new one; cell must not be null since
        /// Select is called on it.
        /// </summary>
        public void SelectCell(Cell cell)
        {
            if (_currentSelected != null)
            {
                _currentSelected.Select(false);
            }
            _currentSelected = cell;
            _currentSelected.Select(true);
        }

        public void OnCellPointerClick(Cell cell)
        {
            SelectCell(cell);

            // With no prototype the click only selects the cell; with one, the prototype is added
            // to the newly selected cell.
            if (_bTileOrigin == null)
            {
                if (cell.GetChip() || cell.abilities.Count > 0 || cell.substrates.Count > 0)
                {
                    return;
                }
            }
            else
            {
                TryAddTileToCell(_bTileOrigin);
            }
        }

        /// <summary>
        /// Remembers bTile as the prototype and adds it to the selected cell if there is one;
        /// checks run ability, chip, substrate, and any other tile type leaves the prototype
        /// unchanged.
        /// </summary>
        public void TryAddTileToCell(BaseTile bTile)
        {
            if (bTile is BaseAbility)
            {
                _bTileOrigin = bTile;
                if (_currentSelected != null)
                {
                    _currentSelected.AddNewAbilityToCell(_bTileOrigin as BaseAbility);
                }
            }
            else if (bTile is BaseChip)
            {
                _bTileOrigin = bTile;
                if (_currentSelected != null)
                {
                    _currentSelected.AddNewChipToCell(_bTileOrigin as BaseChip);
                }
            }
            else if (bTile is BaseSubstrate)
            {
                _bTileOrigin = bTile;
                if (_currentSelected != null)
                {
                    _currentSelected.AddNewSubstrateToCell(_bTileOrigin as BaseSubstrate);
                }
            }
        }

        public void ClearSelection()
        {
            _bTileOrigin = null;
            if (_currentSelected != null)
            {
                _currentSelected.Select(false);
                _currentSelected = null;
            }
        }

        public void OpenSelectionPanel()
        {
            chosePanel.Open();
        }
        public void CloseSelectionPanel()
        {
            chosePanel.Close();
        }
        public SelectionPanel GetSelectionPanel()
        {
            return chosePanel;
        }

        public void OpenInfoPanel()
        {
            _infoPanel.Open();
        }
        public void CloseInfoPanel()
        {
            _infoPanel.Close();
        }
        public CellInfoPanel GetInfoPanel()
        {
            return _infoPanel;
        }

        /// <summary>
        /// Toggles the selection panel, clearing the selection and prototype when opening it.
        /// </summary>
        public void OpenSelectionPanelB()
        {
            if (!chosePanel.gameObject.activeSelf)
            {
                ClearSelection();
                chosePanel.Open();
            }
            else
            {
                chosePanel.Close();
            }
        }

        public void ClearField()
        {
            for (int x = 0; x < _fieldSizeX; x++)
            {
                for (int y = 0; y < _fieldSizeY; y++)
                {
                    _slots[x, y].ClearCell();
                }
            }
        }

        /// <summary>
        /// Linear scan returning the first cell whose CheckCellForClick accepts the point, or null.
        /// </summary>
        private Cell TryGetCellByPos(Vector2 pos)
        {
            for (int x = 0; x < _fieldSizeX; x++)
            {
                for (int y = 0; y < _fieldSizeY; y++)
                {
                    if (_slots[x, y].CheckCellForClick(pos))
                    {
                        return _slots[x, y];
                    }
                }
            }
            return null;
        }

        public void ProcessLeftClick()
        {
            ClearSelection();
            _pressedTime = Time.time;

            Vector2 localpoint;
            // Converts the pointer to local coordinates of _canvasRect, using the canvas's world
            // camera, before hit-testing the cells.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _canvasRect, Input.mousePosition, _canvasRect.GetComponent<Canvas>().worldCamera, out localpoint);

            Cell hitCell = TryGetCellByPos(localpoint);
            if (hitCell != null)
            {
                _infoPanel.SetData(hitCell);
                OpenInfoPanel();
            }
        }

        /// <summary>
        /// With a panel open, a right click only closes both panels and clears the selection;
        /// otherwise it asks the selected cell to disable itself.
        /// </summary>
        public void ProcessRightClick()
        {
            if (IsSomePanelOpened())
            {
                ClearSelection();
                CloseSelectionPanel();
                CloseInfoPanel();
                return;
            }

            if (_currentSelected != null)
            {
                _currentSelected.TryDisableCell();
            }
        }

        private bool IsSomePanelOpened()
        {
            return chosePanel.gameObject.activeSelf || _infoPanel.gameObject.activeSelf;
        }

        public RectTransform GetCanvasRect()
        {
            return _canvasRect;
        }

        /// <summary>
        /// With onlyActive, returns the active goals but falls back to all goals when none are
        /// active; the default returns every goal in the panel.
        /// </summary>
        public Goal[] GetGoals(bool onlyActive = false)
        {
            if (onlyActive)
            {
                var goalActive = _goalsPanel.goals.FindAll(x => x.isActive);
                if (goalActive != null && goalActive.Count > 0)
                {
                    return goalActive.ToArray();
                }
            }
            return _goalsPanel.goals.ToArray();
        }

        public GoalPanel GetGoalPanel()
        {
            return _goalsPanel;
        }

        public Vector2Int GetFieldSize()
        {
            return new Vector2Int(_fieldSizeX, _fieldSizeY);
        }
    }
}
