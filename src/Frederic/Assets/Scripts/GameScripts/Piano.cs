using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The seven-key piano of a level. A key is played by a touch or a click on its collider, or by the keyboard key
/// mapped to it in Saver.KeyboardControls; a press catches the note that is in the key's zone.
/// </summary>
public class Piano : MonoBehaviour
{
    [System.Serializable]
    public class PianoKey
    {
        public BroadcastCollider brodcastCollider;

        private readonly List<Note> notes = new List<Note>();
        private Note heldNote;
        private bool pressed;

        public bool IsPressed
        {
            get { return pressed; }
        }

        /// <summary>
        /// A note entered the key's zone.
        /// </summary>
        public void AddNote(Note note)
        {
            if (!notes.Contains(note))
                notes.Add(note);
        }

        /// <summary>
        /// A note left the key's zone; true when it was still waiting there, uncaught.
        /// </summary>
        public bool RemoveNote(Note note)
        {
            return notes.Remove(note);
        }

        /// <summary>
        /// The held note has finished by itself: the key's release no longer releases it.
        /// </summary>
        public void MarkRelease()
        {
            heldNote = null;
        }

        public bool Press()
        {
            pressed = true;
            if (notes.Count == 0)
                return false;

            Note note = notes[0];
            notes.RemoveAt(0);
            heldNote = note;
            note.Catch();
            return true;
        }

        public void Release()
        {
            pressed = false;
            Note note = heldNote;
            heldNote = null;
            if (note != null)
                note.Release();
        }
    }

    public delegate void KeyPressedEventHandler();

    public static event KeyPressedEventHandler KeyPressedCorrectly;
    public static event KeyPressedEventHandler KeyPressedIncorrectly;

    public static NoteEmitter noteEmitterInstance;
    public static ScoreEmitter scoreEmitterInstance;
    public static SoundEffects soundEffectsInstance;

    private static Piano instance;

    public PianoKey[] keys;

    public static Piano Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        Note.pianoInstance = this;

        KeyPressedCorrectly = null;
        KeyPressedIncorrectly = null;

        SlideNote.pianoKeysBrodcastColliderDict = new Dictionary<BroadcastCollider, int>();
        SlideNote.pianoKeysPositionDict = new Dictionary<BroadcastCollider, Vector3>();
        for (int i = 0; i < keys.Length; i++)
        {
            SlideNote.pianoKeysBrodcastColliderDict[keys[i].brodcastCollider] = i;
            SlideNote.pianoKeysPositionDict[keys[i].brodcastCollider] = keys[i].brodcastCollider.transform.position;
            keys[i].brodcastCollider.Input += Key_Input;
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i].brodcastCollider != null)
                keys[i].brodcastCollider.Input -= Key_Input;
        }
    }

    /// <summary>
    /// The mapped keyboard keys play the piano while the game takes input. A key going down while another one is
    /// held slides onto it, as a finger moving over the keys does.
    /// </summary>
    void Update()
    {
        if (TraceCollider.Instance == null || TraceCollider.Instance.IsDisabled())
            return;

        KeyCode[] controls = Saver.Instance.KeyboardControls;
        for (int i = 0; i < keys.Length && i < controls.Length; i++)
        {
            if (Input.GetKeyDown(controls[i]))
                keys[i].brodcastCollider.Broadcast(AnyKeyPressed() ? InputPhase.InputFocusOn : InputPhase.InputBegan);
            else if (Input.GetKeyUp(controls[i]))
                keys[i].brodcastCollider.Broadcast(InputPhase.InputEnded);
        }
    }

    private bool AnyKeyPressed()
    {
        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i].IsPressed)
                return true;
        }
        return false;
    }

    private void Key_Input(InputPhase inputPhase, BroadcastCollider broadcastCollider)
    {
        int key;
        if (SlideNote.pianoKeysBrodcastColliderDict.TryGetValue(broadcastCollider, out key))
            Piano_Action(inputPhase, key);
    }

    /// <summary>
    /// Presses (input began or focus came onto the key) or releases (input ended or focus left) a key.
    /// </summary>
    public void Piano_Action(InputPhase inputPhase, int key)
    {
        switch (inputPhase)
        {
            case InputPhase.InputBegan:
            case InputPhase.InputFocusOn:
                if (keys[key].IsPressed)
                    return;

                if (soundEffectsInstance != null)
                    soundEffectsInstance.PlayFakeSound(key);

                // sliding onto a key while a caught slide note moves only moves its arrow (SlideNote.Piano_Input)
                if (inputPhase == InputPhase.InputFocusOn && SlideNote.Moving)
                    return;

                if (keys[key].Press())
                {
                    if (KeyPressedCorrectly != null)
                        KeyPressedCorrectly();
                }
                else
                {
                    if (scoreEmitterInstance != null)
                        scoreEmitterInstance.ResetMultiplier();
                    if (KeyPressedIncorrectly != null)
                        KeyPressedIncorrectly();
                }
                break;

            case InputPhase.InputEnded:
            case InputPhase.InputFocusOff:
                if (keys[key].IsPressed)
                    keys[key].Release();
                break;
        }
    }
}
