/*
 * Pages through help boards with previous and next buttons, showing one board at a time. It also
 * shows at most one popup for each message list, single-player and multiplayer, each tracked by an
 * index where -1 means none. SetBoard clamps the page, switches the boards, closes every popup and
 * rewires the back button's navigation depending on whether the page is first, last or in between.
 * The multiplayerInfo object is shown on the first board and hidden when a multiplayer popup
 * opens, one closes, or next is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuHelpPanel : BaseMenuPanel
{
    public GameObject[] helpBoards;
    public int selectedBoard;
    public GameObject prevButton, nextButton;

    public GameObject[] messages, messagesPopups;
    public int selectedMessage;

    public GameObject[] multiMessages, multiMessagesPopups;
    public GameObject multiplayerInfo;
    public int multiSelectedMessage;

    protected override void Start()
    {
        base.Start();

        // -1 means no popup is open, and every method checks for it being at least 0 before
        // indexing the popup arrays.
        selectedMessage = -1;
        multiSelectedMessage = -1;
        for (int i = 0; i < messagesPopups.Length; ++i)
        {
            messagesPopups[i].SetActive(false);
        }

        for(int i = 0; i < multiMessagesPopups.Length; ++i)
        {
            multiMessagesPopups[i].SetActive(false);
        }

        SetBoard(0);
    }

    private void SetBoard(int board)
    {
        selectedBoard = Mathf.Clamp(board, 0, helpBoards.Length - 1);

        for (int i = 0; i < helpBoards.Length; ++i)
        {
            helpBoards[i].SetActive(i == selectedBoard);
        }

        prevButton.SetActive(selectedBoard > 0);
        nextButton.SetActive(selectedBoard < helpBoards.Length - 1);

        // Popups of both lists are hidden on every page change.
        for(int i=0; i<messagesPopups.Length; ++i)
        {
            messagesPopups[i].SetActive(false);
        }

        for(int i = 0; i < multiMessagesPopups.Length; ++i)
        {
            multiMessagesPopups[i].SetActive(false);
        }

        // The last-page test comes first, so with a single board this branch runs and
        // multiplayerInfo keeps its current state.
        if(selectedBoard == helpBoards.Length - 1)
        {
            mainMenu.SetSelectedGameObject(prevButton.gameObject);
            mainMenu.SetBackButtonNavigation( new Selectable[] { buttons[1], null, null, null });
        }
        else if(selectedBoard == 0)
        {
            // Only the first board turns the multiplayer info on.
            multiplayerInfo.SetActive(true);
            mainMenu.SetSelectedGameObject(nextButton.gameObject);
            mainMenu.SetBackButtonNavigation(new Selectable[] { buttons[0], null, null, null });
        }
        else
        {
            multiplayerInfo.SetActive(false);
            mainMenu.SetBackButtonNavigation(new Selectable[] { buttons[0], null, null, null });
        }
    }

    public void OnPreviousButtonPressed()
    {
        // Guarded here as well as clamped in SetBoard, so the index never goes below 0.
        if (selectedBoard > 0)
            --selectedBoard;

        SetBoard(selectedBoard);
    }

    public void OnNextButtonPressed()
    {
        // Closes any open popup and resets its index before moving on, so the popup cannot stay
        // over the next board.
        if (selectedMessage >= 0)
        {
            messagesPopups[selectedMessage].SetActive(false);
            selectedMessage = -1;
        }
        
        if(multiSelectedMessage>= 0)
        {
            multiMessagesPopups[multiSelectedMessage].SetActive(false);
            multiSelectedMessage = -1;
        }
        multiplayerInfo.SetActive(false);

        if (selectedBoard < helpBoards.Length - 1)
            ++selectedBoard;

        SetBoard(selectedBoard);
    }

    public void OnCloseMessageButtonClicked(GameObject message)
    {
        // Hides whatever object was passed in and clears the single-player index, whichever popup
        // that was.
        message.SetActive(false);
        selectedMessage = -1;
    }

    public void OnItemClicked(GameObject message)
    {
        if (selectedMessage >= 0)
        {
            // Clicking the item whose popup is already open leaves it open and does nothing else.
            if (messages[selectedMessage] == message)
                return;

            messagesPopups[selectedMessage].SetActive(false);
        }

        // The clicked item's position in messages picks the popup at the same position in
        // messagesPopups, so the two arrays must line up.
        selectedMessage = Array.IndexOf(messages, message);
        messagesPopups[selectedMessage].SetActive(true);
    }

    public void OnMultiItemClicked(GameObject message)
    {
        multiplayerInfo.SetActive(false);

        if (multiSelectedMessage >= 0)
        {
            if (multiMessages[multiSelectedMessage] == message) return;
            
            multiMessagesPopups[multiSelectedMessage].SetActive(false);
        }


        // Same pairing rule as the single-player list: multiMessages and multiMessagesPopups must
        // line up.
        multiSelectedMessage = Array.IndexOf(multiMessages, message);
        multiMessagesPopups[multiSelectedMessage].SetActive(true);
    }

    public void OnMultiCloseMessageButtonClicked(GameObject message)
    {
        multiplayerInfo.SetActive(false);
        message.SetActive(false);
        multiSelectedMessage = -1;
    }
}
