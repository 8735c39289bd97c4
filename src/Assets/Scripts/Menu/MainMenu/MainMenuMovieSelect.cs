/*
 * Pages through movie screens, each holding two MovieLevel panes, and wires controller navigation
 * between the movie buttons, the previous and next buttons, and the panel's buttons[0] and
 * buttons[1]. Page p shows movieLevels[2p] and movieLevels[2p+1]. Availability is refreshed in
 * Initialize, and the static savedPage brings back the last page from which a movie was launched.
 * Pressing a movie button finds its level and slot, sets the playback name and the selected movie
 * index, switches to Movie mode and loads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMovieSelect : BaseMenuPanel
{
    public GameObject[] movieScreens;
    public MovieLevel[] movieLevels;

    public GameObject prevButton, nextButton;

    private int selectedPage;

    /// <summary>
    /// Static, so it is shared by every instance and stays set for as long as the app runs.
    /// </summary>
    public static int savedPage = 0;

    public override void Initialize()
    {
        base.Initialize();

        SetMovieAvailabity();
        SetMovieSelection(savedPage);
    }

    public void SetMovieAvailabity()
    {
        for(int i = 0; i < movieLevels.Length; ++i)
        {
            movieLevels[i].UpdateAvailable();
        }
    }

    public void SetMovieSelection( int page)
    {
        selectedPage = Mathf.Clamp(page, 0, movieScreens.Length - 1);

        for (int i = 0; i < movieScreens.Length; ++i)
        {
            movieScreens[i].SetActive(i == selectedPage);
        }

        prevButton.SetActive(selectedPage > 0);
        nextButton.SetActive(selectedPage < movieScreens.Length - 1);

        if (selectedPage == movieScreens.Length - 1)
        {
            mainMenu.SetSelectedGameObject( prevButton);
            mainMenu.SetBackButtonNavigation(new Selectable[] { buttons[1], null, null, null });
        }
        else if (selectedPage == 0)
        {
            mainMenu.SetSelectedGameObject(nextButton);
            mainMenu.SetBackButtonNavigation(new Selectable[] { buttons[0], null, null, null });
        }
        else
        {
            mainMenu.SetBackButtonNavigation(new Selectable[] { buttons[0], null, null, null });
            // On middle pages focus stays on the previous or next button if it is already there;
            // otherwise it moves to next.
            if (mainMenu.currentSelectedGameObject != nextButton
                && mainMenu.currentSelectedGameObject != prevButton)
            {
                mainMenu.SetSelectedGameObject(nextButton);
            }
        }

        // Clears the Up links of both panel buttons; the pane calls below then set them to movie
        // buttons.
        mainMenu.SetButtonNavigation(buttons[0], UIDirection.Up, null);
        mainMenu.SetButtonNavigation(buttons[1], UIDirection.Up, null);

        MovieLevel left = movieLevels[selectedPage * 2];
        // Example: with 5 levels on page 2 the left pane is movieLevels[4], and index 5 is out of
        // range, so right is null.
        MovieLevel right = (selectedPage * 2 + 1) < movieLevels.Length ? movieLevels[(selectedPage * 2 + 1)] : null;

        if (right != null)
        {
            // The right pane leads down to buttons[1] on the last page and to buttons[0]
            // elsewhere.
            right.UpdateNavigationData(left, false, (selectedPage == movieScreens.Length - 1) ? buttons[1] : buttons[0]);
        }

        Selectable lowerSelectable = buttons[1];
        // On the first page the left pane leads down to buttons[0] when the right pane has no
        // available movie, and to buttons[1] when it has one.
        if (selectedPage == 0)
        {
            if (right.availableIdx < 0)
                lowerSelectable = buttons[0];
            else
                lowerSelectable = buttons[1];
        }

        // Runs after the right pane, so when both panes lead down to the same button, that
        // button's Up link ends on the left pane.
        left.UpdateNavigationData(right, true, lowerSelectable);

        // On the first page the left pane's lowest available button always leads down to
        // buttons[0], replacing the link set just above; this needs left.availableIdx to be at
        // least 0.
        if (selectedPage == 0)
            mainMenu.SetButtonNavigation(left.buttons[left.availableIdx], UIDirection.Down, buttons[0]);
    }

    public void OnPreviousButtonPressed()
    {
        if (selectedPage > 0)
            --selectedPage;

        SetMovieSelection(selectedPage);

    }

    public void OnNextButtonPressed()
    {
        if (selectedPage < movieScreens.Length - 1)
            ++selectedPage;

        SetMovieSelection(selectedPage);
    }

    public override void OnVisible()
    {
        base.OnVisible();

        SetMovieSelection(savedPage);
    }

    public void OnMovieButtonPressed(Selectable source)
    {
        for(int i = 0; i < movieLevels.Length; ++i)
        {
            // The button's position within its pane's buttons is the movie slot, cast to
            // Enums.LevelMovie.
            int idx = Array.IndexOf(movieLevels[i].buttons, source);
            if(idx >= 0)
            {
                // The playback name is the level enum name followed by the movie enum name.
                HandheldVideoPlayback.movieName = string.Format("{0}{1}", movieLevels[i].level, (Enums.LevelMovie)idx);
                mainMenu.SelectedMovie = Saver.movielevel2index(movieLevels[i].level, (Enums.LevelMovie)idx);
                if (DebuggerLog.Menu) Debug.Log("OnSelectMovie: " + mainMenu.SelectedMovie);
                mainMenu.SelectedMode = MenuGameMode.Movie;
                // Saving the page makes the panel reopen on it when it is shown again.
                savedPage = selectedPage;
                mainMenu.LoadLevel();
                return;
            }
        }

        // Reached only when no pane contains the pressed button.
        if (DebuggerLog.Menu) Debug.LogWarning("Unknown button pressed " + (source == null ? "NULL" : source.name), source);
    }
}
