/*
 * Converts the level editor's grid, goals and fruit chances to an XML level file and back.
 * CreateLevel reads the grid and goals from M3CreatorController.Instance and the fruit inputs,
 * builds a root/Level document and saves it under the persistent data path as st<level>.xml.
 * LoadLevel reads the same file, clears the grid, refills the fruit inputs and the goal panel,
 * then rebuilds each cell. Rows are written top row first and read back in that order, so the
 * grid's y index runs from the top down while parsing. On load each cell attribute name is mapped
 * to a chip, ability or substrate id, and the first attribute that maps to a tile the cell lacks
 * creates it from the selection panel's prototype.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;

namespace M3Creator
{
    public class LevelCreator : MonoBehaviour
    {
        [SerializeField]
        private string pathToLevels = "/SettingsBundles/Levels";
        [SerializeField]
        private string sceneToLoad = "GameStart";

        [SerializeField]
        private InputField _levelNumInp = default;
        [SerializeField]
        private InputField[] _fruitsChanceInp = default;

        /// <summary>
        /// Goal prototypes matched by elementName against goal elements on load; a goal element
        /// with no matching template is skipped.
        /// </summary>
        public Goal[] goalsTemplate = default;

        public bool integrateToProject;

        /// <summary>
        /// Needs a level number in the input or it logs an error and writes nothing; saving under
        /// an existing number replaces that file.
        /// </summary>
        public void CreateLevel()
        {
            if (string.IsNullOrEmpty(_levelNumInp.text))
            {
                DebugConsole.LogError("Please enter level to create level xml!");
                return;
            }
            Cell[,] field = M3CreatorController.Instance.GetField();
            Vector2Int fieldSize = M3CreatorController.Instance.GetFieldSize();

            string fName = "st" + _levelNumInp.text + ".xml";

            XDocument xDoc = new XDocument();
            XElement root = new XElement("root");
            XElement MainLvl = new XElement("Level");
            var goals = M3CreatorController.Instance.GetGoals();
            // Every goal in the panel is written, not only active ones, since GetGoals is called
            // without onlyActive; values that CanWriteAttribute rejects (empty, zero, false) are
            // left out, so each element carries only set values.
            for (int i = 0; i < goals.Length; i++)
            {
                XElement goalEl = new XElement(goals[i].elementName);

                for (int k = 0; k < goals[i].attributes.Length; k++)
                {
                    XmlAddAttribute att = goals[i].attributes[k];
                    if (!CanWriteAttribute(att.attValue))
                    {
                        continue;
                    }
                    goalEl.Add(new XAttribute(att.attName, att.attValue));
                }
                MainLvl.Add(goalEl);
            }

            XElement fruitChances = new XElement("Fruits");

            // Each fruit input must hold an integer, since int.Parse throws on empty or
            // non-numeric text; only positive chances are written.
            for (int i = 0; i < _fruitsChanceInp.Length; i++)
            {
                if (int.Parse(_fruitsChanceInp[i].text) > 0)
                {
                    // Inputs map to colors by index except the last, which is written as color 10:
                    // with seven inputs, indices 0 to 5 give colors 0 to 5 and index 6 gives color
                    // 10. ProcessFruitChance applies the reverse mapping.
                    int color = i != _fruitsChanceInp.Length - 1 ? i : 10;
                    fruitChances.Add(
                        new XElement("fruit",
                            new XAttribute("color", color),
                            new XAttribute("chance", _fruitsChanceInp[i].text)
                        )
                    );
                }
            }

            MainLvl.Add(fruitChances);

            // Rows go from the top (y = height - 1) down to y = 0, so the first Row element is the
            // top row; LoadLevel relies on that order.
            for (int y = fieldSize.y - 1; y >= 0; y--)
            {
                XElement MainRow = new XElement("Row");
                for (int x = 0; x < fieldSize.x; x++)
                {
                    // Every column gets a Clmn element, even for an inactive cell, so each Row
                    // holds exactly width elements and column positions survive the round trip.
                    XElement MainCeil = new XElement("Clmn");
                    Cell tmpCell = field[x, y];

                    // Only active cells get the cell attribute, substrates, chip and birth flag;
                    // on load a Clmn without cell is deactivated.
                    if (tmpCell.isCellActive)
                    {
                        MainCeil.Add(new XAttribute("cell", tmpCell.isCellActive));

                        for (int j = 0; j < tmpCell.substrates.Count; j++)
                        {
                            BaseSubstrate tmpSubstrate = tmpCell.substrates[j];
                            for (int i = 0; i < tmpSubstrate.attributes.Length; i++)
                            {
                                // Each tile writes its own attributes onto the cell element, so
                                // all tiles of a cell share one flat attribute list; LoadLevel
                                // tells them apart by attribute name.
                                tmpSubstrate.AddAttributeToXML(MainCeil, tmpSubstrate.attributes[i]);
                            }
                        }

                        BaseChip tmpChip = tmpCell.GetChip();
                        if (tmpChip)
                        {
                            for (int i = 0; i < tmpChip.attributes.Length; i++)
                            {
                                tmpChip.AddAttributeToXML(MainCeil, tmpChip.attributes[i]);
                            }

                            foreach (var tmpAbility in tmpChip.abilities.Values)
                            {
                                if (tmpAbility.attributes != null)
                                {
                                    for (int i = 0; i < tmpAbility.attributes.Length; i++)
                                    {
                                        tmpAbility.AddAttributeToXML(MainCeil, tmpAbility.attributes[i]);
                                    }
                                }
                            }
                        }

                        if (tmpCell.isCellBirth)
                        {
                            MainCeil.Add(new XAttribute("birth", tmpCell.isCellBirth));
                        }
                    }


                    // Cell-level abilities are written whether or not the cell is active.
                    foreach (var tmpAbility in tmpCell.abilities.Values)
                    {
                        if (tmpAbility.attributes != null)
                        {
                            for (int i = 0; i < tmpAbility.attributes.Length; i++)
                            {
                                tmpAbility.AddAttributeToXML(MainCeil, tmpAbility.attributes[i]);
                            }
                        }
                    }

                    MainRow.Add(MainCeil);
                }

                MainLvl.Add(MainRow);
            }

            root.Add(MainLvl);
            xDoc.Add(root);

            // Files go to persistentDataPath/Levels, the folder LoadLevel reads; the folder is
            // created on first save.
            string path = Application.persistentDataPath + "/Levels";

            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            xDoc.Save(path + "/" + fName);
            DebugConsole.LogFormat("Уровень " + _levelNumInp.text + " успешно создан! Путь к файлу: " + path + "/" + fName,
                Color.green);
        }

        /// <summary>
        /// Needs the level number input to name an existing file in the Levels folder; otherwise it
        /// logs an error and leaves the grid untouched.
        /// </summary>
        public void LoadLevel()
        {
            string path = Application.persistentDataPath + "/Levels";
            string fName = "st" + _levelNumInp.text + ".xml";

            if (!System.IO.File.Exists(path + "/" + fName))
            {
                DebugConsole.LogError("Level with name " + fName + " doesn't exist!");
                return;
            }

            // The grid is cleared before parsing so tiles from the previous level don't mix with
            // the loaded ones.
            M3CreatorController.Instance.ClearField();
            XDocument xdoc = XDocument.Load(path + "/" + fName);
            ProcessFruitChance(xdoc);
            ProcessGoals(xdoc);

            Vector2Int fieldSize = M3CreatorController.Instance.GetFieldSize();
            // rowIndex starts at the top row and drops by one per Row element, matching the
            // top-first order CreateLevel writes.
            int rowIndex = fieldSize.y - 1;
            int colIndex = 0;
            Cell[,] field = M3CreatorController.Instance.GetField();

            XElement[] tmpRows = xdoc.Descendants("Row").ToArray();

            // With fewer rows than the grid height, the file's rows fill the top and the leftover
            // bottom rows are deactivated: height 9 with 7 rows turns off rows 0 and 1, while the
            // rows fill y 8 down to 2.
            if (tmpRows.Length < fieldSize.y)
            {
                var borderYTop = fieldSize.y;
                for (int y = tmpRows.Length; y < borderYTop; y++)
                {
                    for (int i = 0; i < fieldSize.x; i++)
                    {
                        field[i, y - tmpRows.Length].ActivateCell(false);
                    }
                }
            }
            foreach (XElement rowEl in tmpRows)
            {
                XElement[] tmpCells = rowEl.Elements().ToArray();
                colIndex = 0;
                // A narrower row is centered: colIndex becomes the left offset and the columns
                // outside the span are deactivated. With width 9 and 7 cells, colIndex is 1,
                // borderXR is 4 + 3 + 1 = 8 so column 8 is turned off, the left loop turns off
                // column 0, and the cells fill columns 1 to 7.
                if (tmpCells.Length < fieldSize.x)
                {
                    colIndex = (fieldSize.x - tmpCells.Length) / 2;

                    var borderX = fieldSize.x / 2 + tmpCells.Length / 2;

                    int modAdd;
                    // An odd cell count loses one cell in the integer halving of tmpCells.Length /
                    // 2, so modAdd moves the right border one column further out.
                    if (tmpCells.Length % 2 == 0)
                    {
                        modAdd = 0;
                    }
                    else
                    {
                        modAdd = 1;
                    }

                    var borderXR = borderX + modAdd;
                    for (int x = borderXR; x < fieldSize.x; x++)
                    {
                        field[x, rowIndex].ActivateCell(false);
                    }
                    for (int x = 0; x < fieldSize.x / 2 - tmpCells.Length / 2; x++)
                    {
                        field[x, rowIndex].ActivateCell(false);
                    }
                }

                foreach (XElement cellEl in tmpCells)
                {
                    Cell cell = field[colIndex, rowIndex];
                    colIndex++;

                    // Presence of the cell attribute activates the cell and its absence
                    // deactivates it, whatever state ClearField left.
                    if (cellEl.Attribute("cell") != null)
                    {
                        if (!cell.isCellActive)
                        {
                            cell.ActivateCell(true);
                        }
                    }
                    else
                    {
                        if (cell.isCellActive)
                        {
                            cell.ActivateCell(false);
                        }
                    }

                    if (cellEl.Attribute("birth") != null)
                    {
                        cell.SetCellBirth(true);
                    }

                    // Each remaining attribute, birth included, is offered to the chip, ability
                    // and substrate handlers in turn; a name with no id in one of them yields -1
                    // there, for which the Add*OnField helpers log no error.
                    foreach (var att in cellEl.Attributes())
                    {
                        if ("cell".Equals(att.Name.LocalName))
                        {
                            continue;
                        }
                        // When a cell has both "fruit" and "star", the chip is made from the
                        // prototype with id fruit + 40 (fruit 3 with star gives chip id 43), which
                        // then takes the fruit value itself below.
                        if ("fruit".Equals(att.Name.LocalName))
                        {
                            if (cellEl.Attributes().FirstOrDefault(x => "star".Equals(x.Name.LocalName)) != null)
                            {
                                AddChipOnField(int.Parse(att.Value) + 40, cell);
                            }
                        }

                        // Attribute order matters: the first attribute that maps to a chip id
                        // creates the chip, and later ones only set values that chip already has.
                        ProcessXMLChipsAttributes(att, cell);
                        ProcessXMLAbilitiesAttributes(att, cell);
                        ProcessXMLSubstratesAttributes(att, cell);
                    }
                }
                rowIndex--;
            }

            DebugConsole.LogFormat("Уровень " + _levelNumInp.text + " успешно загружен!",
                Color.green);
        }

        /// <summary>
        /// Resets every fruit input to 0 first, so colors missing from the file load as zero
        /// chance, then copies each fruit's chance into the input for its color.
        /// </summary>
        private void ProcessFruitChance(XDocument doc)
        {
            for (int i = 0; i < _fruitsChanceInp.Length; i++)
            {
                _fruitsChanceInp[i].text = "0";
            }
            var fruitEl = doc.Descendants("Fruits");

            foreach (var el in fruitEl)
            {
                foreach (var fruit in el.Elements())
                {
                    int color;
                    // A color that fails to parse leaves color at 0 from the out parameter, so
                    // neither branch below writes anything.
                    if (int.TryParse(fruit.Attribute("color").Value, out color))
                    {
                        if (color < _fruitsChanceInp.Length)
                        {
                            _fruitsChanceInp[color].text = fruit.Attribute("chance").Value;
                        }
                    }
                    // Color 10 goes to the last input, reversing the mapping CreateLevel uses.
                    if (color == 10)
                    {
                        _fruitsChanceInp[_fruitsChanceInp.Length - 1].text = fruit.Attribute("chance").Value;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the goal panel, then loads only the first element of each listed goal name; names
        /// absent from the file reach ProcessGoal as null and are skipped.
        /// </summary>
        private void ProcessGoals(XDocument doc)
        {
            M3CreatorController.Instance.GetGoalPanel().ClearAllGoals();
            ProcessGoal(doc.Descendants("Goal1").FirstOrDefault());
            ProcessGoal(doc.Descendants("Goal2").FirstOrDefault());
            ProcessGoal(doc.Descendants("StarGoal1").FirstOrDefault());
            ProcessGoal(doc.Descendants("StarGoal2").FirstOrDefault());
            ProcessGoal(doc.Descendants("SnailGoal").FirstOrDefault());
            ProcessGoal(doc.Descendants("TurtleGoal").FirstOrDefault());
            ProcessGoal(doc.Descendants("FruitsBasketGoal").FirstOrDefault());
            ProcessGoal(doc.Descendants("Jam").FirstOrDefault());
            ProcessGoal(doc.Descendants("Nuts").FirstOrDefault());
            ProcessGoal(doc.Descendants("Shovel").FirstOrDefault());
            ProcessGoal(doc.Descendants("LizardSettings").FirstOrDefault());
            ProcessGoal(doc.Descendants("PhotoFragment").FirstOrDefault());
        }

        private void ProcessGoal(XElement el)
        {
            if (el == null)
            {
                return;
            }
            // el.Name.ToString() includes any namespace, so it matches elementName only for
            // elements without one, as CreateLevel writes them.
            Goal temp = goalsTemplate.FirstOrDefault(x => x.elementName.Equals(el.Name.ToString()));
            if (temp == null)
            {
                return;
            }
            // When the panel returns a goal, every attribute of the element is copied onto it by
            // name and the goal is switched on with PressTog(true).
            Goal goal = M3CreatorController.Instance.GetGoalPanel().AddGoal(temp);
            if (goal)
            {
                foreach (var att in el.Attributes())
                {
                    goal.SetValueToAtt(att.Name.LocalName, att.Value);
                }
                goal.PressTog(true);
            }
        }

        /// <summary>
        /// Maps the attribute to a chip id and either creates that chip on an empty cell, passing
        /// it the attribute value, or, when the cell already holds a chip, sets the value only if
        /// that chip has an attribute of that name. For example, bombPower="2" on an empty cell
        /// creates chip 22.
        /// </summary>
        private void ProcessXMLChipsAttributes(XAttribute xAtt, Cell cell)
        {
            string attName = xAtt.Name.LocalName;
            var chipId = GetChipId(attName, xAtt.Value);

            BaseChip chip = cell.GetChip();
            if (chip == null)
            {
                chip = AddChipOnField(chipId, cell);
                if (chip)
                {
                    chip.OnAttributeValueChanged(chip.GetAttributeIndexByName(attName), xAtt.Value);
                }
            }
            else
            {
                if (chip.GetAttributeIndexByName(attName) > -1)
                {
                    chip.OnAttributeValueChanged(chip.GetAttributeIndexByName(attName), xAtt.Value);
                }
            }
        }

        /// <summary>
        /// Looks for the ability on the cell's chip first, then on the cell, and creates it on the
        /// cell only when both lack it; otherwise the value is set only if the ability knows the
        /// attribute name.
        /// </summary>
        private void ProcessXMLAbilitiesAttributes(XAttribute xAtt, Cell cell)
        {
            string attName = xAtt.Name.LocalName;
            var abilityId = GetAbilityId(attName);

            BaseAbility ability = null;

            if (cell.GetChip() != null)
            {
                // A cell holding a ColorBlockChip takes no ability attributes from the file.
                if (cell.GetChip() is ColorBlockChip)
                {
                    return;
                }
                ability = cell.GetChip().GetAbilityById(abilityId);
            }

            if (ability == null)
            {
                ability = cell.GetAbilityById(abilityId);
            }

            if (ability == null)
            {
                ability = AddAbilityOnField(abilityId, cell);
                if (ability)
                {
                    ability.OnAttributeValueChanged(ability.GetAttributeIndexByName(attName), xAtt.Value);
                }
            }
            else
            {
                if (ability.GetAttributeIndexByName(attName) > -1)
                {
                    ability.OnAttributeValueChanged(ability.GetAttributeIndexByName(attName), xAtt.Value);
                }
            }
        }

        /// <summary>
        /// Same create-or-update pattern as the chip handler, looked up by substrate id on the
        /// cell, so one substrate gathers all attributes sharing its id, such as the four border
        /// sides.
        /// </summary>
        private void ProcessXMLSubstratesAttributes(XAttribute xAtt, Cell cell)
        {
            string attName = xAtt.Name.LocalName;
            var substrateId = GetSubstrateId(attName);

            BaseSubstrate substrate = cell.GetSubstrateById(substrateId);

            if (substrate == null)
            {
                substrate = AddSubstrateOnField(substrateId, cell);
                if (substrate)
                {
                    substrate.OnAttributeValueChanged(substrate.GetAttributeIndexByName(attName), xAtt.Value);
                }
            }
            else
            {
                if (substrate.GetAttributeIndexByName(attName) > -1)
                {
                    substrate.OnAttributeValueChanged(substrate.GetAttributeIndexByName(attName), xAtt.Value);
                }
            }
        }

        /// <summary>
        /// Looks up the prototype by id in the selection panel and adds a chip made from it to the
        /// cell; a missing prototype is logged only for ids of 0 or more, so id -1 is never logged.
        /// </summary>
        private BaseChip AddChipOnField(int id, Cell cell)
        {
            BaseTile origin = M3CreatorController.Instance.GetSelectionPanel().GetOriginById(id);
            if (origin != null)
            {
                return cell.AddNewChipToCell(origin as BaseChip);
            }
            else if (id > -1)
            {
                DebugConsole.LogError("Не найден оригинал для тайла с id " + id);
            }
            return null;
        }

        /// <summary>
        /// Ability counterpart of AddChipOnField, with the same lookup and logging rule.
        /// </summary>
        private BaseAbility AddAbilityOnField(int id, Cell cell)
        {
            BaseTile origin = M3CreatorController.Instance.GetSelectionPanel().GetOriginById(id);
            if (origin != null)
            {
                return cell.AddNewAbilityToCell(origin as BaseAbility);
            }
            else if (id > -1)
            {
                DebugConsole.LogError("Не найден оригинал для тайла с id " + id);
            }
            return null;
        }

        /// <summary>
        /// Substrate counterpart of AddChipOnField, with the same lookup and logging rule.
        /// </summary>
        private BaseSubstrate AddSubstrateOnField(int id, Cell cell)
        {
            BaseTile origin = M3CreatorController.Instance.GetSelectionPanel().GetOriginById(id);
            if (origin != null)
            {
                return cell.AddNewSubstrateToCell(origin as BaseSubstrate);
            }
            else if (id > -1)
            {
                DebugConsole.LogError("Не найден оригинал для тайла с id " + id);
            }
            return null;
        }

        /// <summary>
        /// Maps an attribute name to a chip prototype id; names sharing an id all configure the
        /// same chip. Only fruit, bombPower and lizardCol use the value: bombPower "2" gives 22,
        /// lizardCol "3" gives 83 and "-1" gives 80. A value that fails to parse counts as 0, so
        /// fruit "x" gives 0; unknown names give -1.
        /// </summary>
        private int GetChipId(string attName, string attValue)
        {
            int tmpValue;
            int.TryParse(attValue, out tmpValue);

            switch (attName)
            {
                case "fruit": return tmpValue;
                case "bombPower": return 20 + tmpValue;
                case "addMove": return 31;
                case "turtle":
                case "moveRight":
                case "colors": return 52;
                case "ladyBug": return 13;
                case "mud": return 12;
                case "blockCol": return 17;
                case "gardenBox": return 51;
                case "fruitBox": return 53;
                case "lizardCol": return tmpValue > -1 ? 80 + tmpValue : 80;
                case "lizardStartCol":
                case "lizardBirth":
                case "lizardExtBirth": return 80;
                case "cBId":
                case "cBCapacity": return 29;
                case "umb":
                case "umbC": return 56;
                default: return -1;
            }
        }

        /// <summary>
        /// Maps an attribute name to an ability prototype id, grouping the snail settings under one
        /// id and water with whole; unknown names give -1.
        /// </summary>
        private int GetAbilityId(string attName)
        {
            switch (attName)
            {
                case "rope": return 100;
                case "block": return 101;
                case "ice": return 102;
                case "rock": return 103;
                case "snail":
                case "afterIdleDelay":
                case "afterLockingDelay":
                case "afterMovingDelay":
                case "sleepMoves":
                case "movingSpeed": return 104;
                case "water":
                case "whole": return 105;
                case "yogurt": return 106;
                case "soil": return 108;
                default: return -1;
            }
        }

        /// <summary>
        /// Maps an attribute name to a substrate id; the stream, border and animal attributes each
        /// collapse onto one id, and unknown names give -1.
        /// </summary>
        private int GetSubstrateId(string attName)
        {
            switch (attName)
            {
                case "rabbitHole": return 200;
                case "streamNum":
                case "streamLen":
                case "streamCel": return 202;
                case "leaf": return 203;
                case "borderR":
                case "borderL":
                case "borderD":
                case "borderU": return 204;
                case "collector": return 205;
                case "animalId":
                case "animalTarget":
                case "animalMoveDir":
                case "animalRoadId": return 206;
                default: return -1;
            }
        }

        /// <summary>
        /// Rejects values that mean unset: empty, any integer equal to zero such as "0" or "00",
        /// and false in any letter case. "3", "True" and non-numeric text pass.
        /// </summary>
        private bool CanWriteAttribute(string val, int excInc = 0)
        {
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }
            int intVal;
            if (int.TryParse(val, out intVal))
            {
                if (intVal == 0)
                {
                    return false;
                }
            }

            bool boolVal;
            if (bool.TryParse(val, out boolVal))
            {
                if (boolVal == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
