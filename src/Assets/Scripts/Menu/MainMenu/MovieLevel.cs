/*
 * One level's column of movie buttons on the movie select screen. UpdateAvailable asks Saver about
 * each slot, switches its button, image and "unavailable" marker, and keeps in availableIdx the
 * highest available slot, or -1 if none is available. UpdateNavigationData links slots 0 to
 * availableIdx up and down, with the last one leading to a lower button, and links each slot
 * sideways to the other pane through GetButtonAtIndex.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class MovieLevel : MonoBehaviour {

    public Enums.FredericLevel level;
    public Selectable[] buttons;
    public Image[] images;
    public GameObject[] unavailable;
    public MainMenu mainMenu;

    public int availableIdx = -1;

    public void UpdateAvailable()
    {
        availableIdx = -1;
        for (int i = 0; i < buttons.Length; ++i)
        {
            bool available = Saver.Instance.GetMovieAvailability(level, (Enums.LevelMovie)i);
            if (available)
            {
                // Holds the highest available index, not a count; the navigation code treats every
                // slot up to it as reachable.
                availableIdx = i;
            }
            buttons[i].interactable = available;
            images[i].enabled = available;
            unavailable[i].SetActive(!available);
        }
    }

    public bool UpdateNavigationData(MovieLevel pane, bool isLeft, Selectable lowerButton)
    {
        bool containsLower = false;
        for (int i = 0; i <= availableIdx; ++i)
        {
            Selectable up = (i > 0) ? buttons[i - 1] : null;
            // Down goes to the next slot only for i below 2 and while that slot is within
            // availableIdx; otherwise it goes to lowerButton. Example: with availableIdx 1, slot 0
            // leads to buttons[1] and slot 1 to lowerButton.
            Selectable down = (i < 2 && availableIdx >= i + 1) ? buttons[i+1] : lowerButton;
            Selectable neighbour = (pane == null) ? null : pane.GetButtonAtIndex(i);
            if (down == lowerButton)
            {
                containsLower = true;
                // The lower button's Up link points back at the slot that leads down to it.
                mainMenu.SetButtonNavigation(lowerButton, UIDirection.Up, buttons[i]);
            }
            // The left pane puts the neighbour in the fourth navigation slot and the right pane
            // puts it in the third.
            if (isLeft)
            {
                mainMenu.SetButtonNavigationAll(buttons[i], (new Selectable[] { up, down, null, neighbour }));
            }
            else
            {
                mainMenu.SetButtonNavigationAll(buttons[i], (new Selectable[] { up, down, neighbour, null }));
            }
        }

        return containsLower;
    }

    /// <summary>
    /// Returns the button at the same index, the highest available one when idx is past it, or null
    /// when none are available. Example: with availableIdx 0, idx 2 returns buttons[0].
    /// </summary>
    public Selectable GetButtonAtIndex(int idx)
    {
        if (availableIdx == -1)
        {
            return null;
        }
        if (idx <= availableIdx)
        {
            return buttons[idx];
        }
        return buttons[availableIdx];
    }

    /// <summary>
    /// Editor menu action that fills images from each button and unavailable from the first child
    /// whose name contains "unavailable"; both arrays are sized for three buttons.
    /// </summary>
    [ContextMenu("Get data")]
    void GetData()
    {
        this.images = new Image[3];
        this.unavailable = new GameObject[3];
        for (int i = 0; i < buttons.Length; ++i)
        {
            images[i] = buttons[i].gameObject.GetComponent<Image>();
            foreach (Transform t in buttons[i].transform)
            {
                if (t.name.Contains("unavailable"))
                {
                    unavailable[i] = t.gameObject;
                    break;
                }
            }
        }
    }
}
