/*
 * Base class for slot substrates. It holds a serialized id, audio data and the slot it belongs to.
 */
using UnityEngine;

public class Substrate : MonoBehaviour, IAudioFX
{
    [SerializeField] protected int _id;

    [SerializeField] private TileAudioFXData _audioFXData;
    public TileAudioFXData AudioFXData { get { return _audioFXData; } }

    public int Id { get { return _id; } }

    public Match3Engine.Slot slot;
}
