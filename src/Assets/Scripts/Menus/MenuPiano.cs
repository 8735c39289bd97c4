/*
 * Menu where the player rebinds keyboard letters to on-screen piano keys. Clicking a key through
 * its BroadcastCollider presses it, unhooks input from all keys and waits. Update then takes a
 * typed a–z letter, clears it from any other key, assigns it to the pressed key and reconnects
 * input. Escape or CancelInput reverts instead. LoadInput and SaveInput move bindings to and from
 * Saver.Instance.KeyboardControls, and both rebuild BonusNote.keyCodeList from the letters left
 * unbound.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuPiano : MonoBehaviour
{
    [System.Serializable]
    public class Key
    {
        private static readonly string keyPressAnimation = "Press";

        private bool pressed = false;

        public KeyCode keyCode;

        public SpriteText charText;
        public BroadcastCollider BroadcastCollider;
        public Animation animation;

        public Animator blurAnimator;

        /// <summary>
        /// Animator trigger hashes shared by all keys, filled in ConnectKeysEvents; they are -1
        /// until then, so Init, Press and Release rely on it having run.
        /// </summary>
        public static int bluron_trigger = -1;
        public static int bluroff_trigger = -1;
        public static int bluroffnow_trigger = -1;

        public bool IsPressed
        {
            get { return pressed; }
        }

        /// <summary>
        /// Called for every key with the newly typed letter: an unpressed key already holding it
        /// loses it (blank label, KeyCode.None), so one letter is not bound to two keys.
        /// </summary>
        public bool EqualsKeyCode(int charNr)
        {
            if (pressed)
                return false;

            // Unity's letter KeyCodes equal lowercase ASCII codes (KeyCode.A is 97, 'a'), so a
            // typed lowercase char casts straight to its key.
            if (keyCode == (KeyCode)charNr)
            {
                charText.Text = "";
                keyCode = KeyCode.None;
                return true;
            }

            return false;
        }

        public void Init()
        {
            blurAnimator.ResetTrigger(bluron_trigger);
            blurAnimator.ResetTrigger(bluroff_trigger);
            blurAnimator.SetTrigger(bluroffnow_trigger);
        }

        /// <summary>
        /// Without force, only the pressed key (the one awaiting a letter) accepts the code;
        /// LoadInput forces it for all keys. The label shows the char upper-cased.
        /// </summary>
        public bool SetKeyCode(int charNr, bool force)
        {
            if (!force && !pressed)
                return false;

            keyCode = (KeyCode)charNr;
            charText.Text = ((char)charNr).ToString().ToUpper();
            return true;
        }

        /// <summary>
        /// Only the pressed key answers; its keyCode was never changed, so the label is restored
        /// from the KeyCode name, e.g. KeyCode.A shows "A".
        /// </summary>
        public bool Revert()
        {
            if (!pressed)
                return false;

            if (keyCode != KeyCode.None)
                charText.Text = keyCode.ToString();

            return true;
        }

        /// <summary>
        /// Press plays the clip forward and triggers blur on; Release plays the same clip backwards
        /// (speed -1) and triggers blur off.
        /// </summary>
        public void Press()
        {
            if (pressed)
                return;

            pressed = true;
            charText.Text = "";
            animation[keyPressAnimation].speed = 1;
            animation.Play(keyPressAnimation);

            blurAnimator.SetTrigger(bluron_trigger);
            blurAnimator.ResetTrigger(bluroff_trigger);
            blurAnimator.ResetTrigger(bluroffnow_trigger);
        }

        public void Release()
        {
            if (!pressed)
                return;

            pressed = false;
            animation[keyPressAnimation].speed = -1;
            animation.Play(keyPressAnimation);

            blurAnimator.ResetTrigger(bluron_trigger);
            blurAnimator.SetTrigger(bluroff_trigger);
            blurAnimator.ResetTrigger(bluroffnow_trigger);
        }
    }

    /// <summary>
    /// Index 0 is the idle prompt, 1 is shown while waiting for a letter, 2 when a key is rejected.
    /// </summary>
    private string[] pianoMessages = { "Click on piano keys to assign controls", "Press key or ESC to cancel", "You cannot assing this key\nPlease select other key or press ESC to cancel" };

    private bool initialized = false;
    public Key[] keys;

    private static MenuPiano instance = null;
    public static MenuPiano Instance { get { return instance; } }

    public bool waitingForInput = false;
    public SpriteText statusText;
    public Text statusUIText;

    /// <summary>
    /// Registers this object as the instance only if none exists; Initialize instead sets it
    /// unconditionally and uses its own flag.
    /// </summary>
    public void __Init()
    {
        if (this.initialized)
            return;

        if (MenuPiano.Instance != null)
            return;

        MenuPiano.instance = this;
        if (instance != null)
            this.initialized = true;
    }

    private bool _initialized = false;

    /// <summary>
    /// Runs once, loading saved bindings before wiring key input.
    /// </summary>
    public void Initialize()
    {
        if (!_initialized)
        {
            _initialized = true;

            MenuPiano.instance = this;

            LoadInput();
            ConnectKeysEvents();
        }
    }

    void Start()
    {
        Initialize();
    }

    void ConnectKeysEvents()
    {
        // Hashes are computed before the Init calls below use them.
        Key.bluron_trigger = Animator.StringToHash("bluron");
        Key.bluroff_trigger = Animator.StringToHash("bluroff");
        Key.bluroffnow_trigger = Animator.StringToHash("bluroffnow");

        for (int i = 0; i < keys.Length; i++)
        {
            keys[i].Init();
            // Piano_Input unhooks every key before a key is pressed, and reconnection only happens
            // when that pressed key is released, which keeps one subscription per key.
            keys[i].BroadcastCollider.Input += Piano_Input;
        }
    }

    void DisconnectKeysEvents()
    {
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i].BroadcastCollider.Input -= Piano_Input;
        }
    }

    void Piano_Input(InputPhase inputPhase, BroadcastCollider BroadcastCollider)
    {
        // Only a press starts a rebind; other phases are ignored.
        if (inputPhase != InputPhase.InputBegan)
            return;

        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i].BroadcastCollider.Equals(BroadcastCollider))
            {
                // Unhooking all keys stops a second key from being pressed while a letter is
                // awaited.
                DisconnectKeysEvents();
                keys[i].Press();
                waitingForInput = true;
                SetStatusText(pianoMessages[1]);
                return;
            }
        }
    }

    /// <summary>
    /// Stores codes in key order, then refreshes the bonus-note letter list from them.
    /// </summary>
    public void SaveInput()
    {
        List<int> controls = new List<int>();

        KeyCode[] controlArray = new KeyCode[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            controlArray[i] = keys[i].keyCode;
            controls.Add((int)keys[i].keyCode);
        }

        Saver.Instance.KeyboardControls = controlArray;

        AllocateBonusNoteKeyCodes(controls);
    }

    public void LoadInput()
    {
        // Expects the saved array to have at least keys.Length entries.
        KeyCode[] controlArray = Saver.Instance.KeyboardControls;
        List<int> controls = new List<int>();
        for (int i = 0; i < keys.Length; i++)
        {
            controls.Add((int)controlArray[i]);
            keys[i].SetKeyCode((int)controlArray[i],true);
        }

        AllocateBonusNoteKeyCodes(controls);
    }

    /// <summary>
    /// Fills the list with letters A–Z that no key uses; with A, S, D and F bound it holds the
    /// other 22. The existing list is cleared and reused.
    /// </summary>
    public void AllocateBonusNoteKeyCodes(List<int> keyCodeValues)
    {
        if (BonusNote.keyCodeList == null)
            BonusNote.keyCodeList = new List<KeyCode>();
        else BonusNote.keyCodeList.Clear();

        for (int i = (int)KeyCode.A; i <= (int)KeyCode.Z; i++)
        {
            if (!keyCodeValues.Contains(i))
                BonusNote.keyCodeList.Add((KeyCode)i);
        }
    }
    void Update()
    {
        if (!waitingForInput)
            return;

        // inputString holds the characters typed this frame, and only a single typed char is
        // handled.
        if (Input.inputString.Length == 1)
        {
            if (Input.inputString[0] >= 'a' && Input.inputString[0] <= 'z')
            {
                waitingForInput = false;

                // First strip the letter from whichever unpressed key holds it, then hand it to
                // the pressed key.
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i].EqualsKeyCode(Input.inputString[0]))
                        break;
                }
                    

                SetStatusText(pianoMessages[0]);

                // SetKeyCode without force succeeds only on the pressed key, which is then
                // released and input reconnected.
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i].SetKeyCode(Input.inputString[0],false))
                    {
                        keys[i].Release();
                        ConnectKeysEvents();
                        return;
                    }
                }
            }
            else SetStatusText(pianoMessages[2]);
        }
        else if (Input.GetKey(KeyCode.Escape))
        {
            waitingForInput = false;
            SetStatusText(pianoMessages[0]);

            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i].Revert())
                {
                    keys[i].Release();
                    ConnectKeysEvents();
                    return;
                }
            }
        }
        else if(Input.anyKeyDown) SetStatusText(pianoMessages[2]);
    }

    public void SetStatusText(string text)
    {
        if (statusText != null)
            statusText.Text = text;
        if (statusUIText != null)
            statusUIText.text = text;
    }

    /// <summary>
    /// Same as the Escape path for callers outside Update; the status text is reset only when a key
    /// was pressed.
    /// </summary>
    public void CancelInput()
    {
        waitingForInput = false;
        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i].Revert())
            {
                SetStatusText(pianoMessages[0]);
                keys[i].Release();
                ConnectKeysEvents();
                return;
            }
        }
    }
}
