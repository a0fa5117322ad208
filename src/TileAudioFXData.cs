/*
 * Holds five audio clip names set in the Inspector, for appear, click, match, move and crush. Each
 * is exposed through a read-only property, so other code can read the names but cannot change them
 * at run time.
 */
using UnityEngine;

public class TileAudioFXData : MonoBehaviour
{
    [SerializeField]
    private string _onAppearClipName;
    public string AppearClipName
    {
        get
        {
            return _onAppearClipName;
        }
    }

    [SerializeField]
    private string _onClickClipName;
    public string ClickClipName
    {
        get
        {
            return _onClickClipName;
        }
    }

    [SerializeField]
    private string _onMatchClipName;
    public string MatchClipName
    {
        get
        {
            return _onMatchClipName;
        }
    }

    [SerializeField]
    private string _onMoveClipName;
    public string MoveClipName
    {
        get
        {
            return _onMoveClipName;
        }
    }

    [SerializeField]
    private string _onCrushClipName;
    public string CrushClipName
    {
        get
        {
            return _onCrushClipName;
        }
    }

}
