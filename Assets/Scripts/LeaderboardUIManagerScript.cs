/*
 * Displays an online leaderboard in a scroll view and switches between LeaderboardType views
 * through toggles or next/previous calls. Every switch resets currentPage to 1 and calls
 * UpdateLeaderboard. That method clears the rows, takes the page from leaderboardCache or
 * downloads it through OnlinePlatformManager, syncs the toggle and feedbacks, and rebuilds the
 * rows with PopulateLeaderboard. Scrolling to the bottom calls LoadMoreEntries, which appends
 * further pages for TopPlayers only. While a load is in progress, the shared isLoading flag makes
 * every switching entry point return, and the toggles are made non-interactable.
 */
using MoorhuhnCore;
using MoorhuhnCore.GameLibrary;
using MoreMountains.Feedbacks;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUIManagerScript : MonoBehaviour
{
    /// <summary>
    /// Each row instantiates one of these prefabs at random, so the array needs at least one
    /// element.
    /// </summary>
    [SerializeField] LeaderboardElementScript[] leaderboardEntryPrefabs;
    [SerializeField] Transform leaderboardParent;
    [Space()]
    [SerializeField] Toggle topPlayersToggle;
    [SerializeField] MMF_Player topToggleFeedback;
    [SerializeField] Toggle aroundPlayerToggle;
    [SerializeField] MMF_Player aroundToggleFeedback;
    [SerializeField] Toggle playerFriendsToggle;
    [SerializeField] MMF_Player friendsToggleFeedback;
    [SerializeField] MMF_Player leaderboardRectFeedback;
    [Space()]
    [SerializeField] GameObject loadingAnimation;
    [SerializeField] GameObject loadingMoreAnimation;
    [SerializeField] GameObject errorText;
    [SerializeField] GameObject emptyText;
    [Space()]
    [SerializeField] string leaderboardName = string.Empty;
    [Space()]
    [SerializeField] ScrollRect scrollRect;
    [SerializeField] RectTransform contentPanel;

    /// <summary>
    /// Holds the enum's default value until a toggle or a next/previous call changes it.
    /// </summary>
    private LeaderboardType CurrentLeaderboardType;

    private List<LeaderboardElementScript> leaderboardEntries = new List<LeaderboardElementScript>();
    private bool isLoading = false;

    /// <summary>
    /// Page size used both for the download ranges and for the page arithmetic.
    /// </summary>
    private const int entriesPerPage = 20;
    /// <summary>
    /// 1-based; every change of type resets it to 1.
    /// </summary>
    private int currentPage = 1;

    /// <summary>
    /// Keyed by GenerateCacheKey, for example "TopPlayers_2". Nothing here removes entries, so a
    /// page shown once is served from memory for the component's lifetime, including by
    /// DownloadCurrentLeaderboardData.
    /// </summary>
    private Dictionary<string, List<LeaderboardEntry>> leaderboardCache = new Dictionary<string, List<LeaderboardEntry>>();

    private void Start()
    {
        scrollRect.onValueChanged.AddListener(OnScroll);
    }

    private string GenerateCacheKey(LeaderboardType leaderboardType, int page)
    {
        return $"{leaderboardType}_{page}";
    }

    private void OnScroll(Vector2 position)
    {
        // Example: content 1000 tall, viewport 400 and content scrolled up by 598 give a
        // distanceToBottom of 2. That is within the 5-unit threshold, so the next page loads.
        float contentHeight = contentPanel.rect.height;
        float viewportHeight = scrollRect.viewport.rect.height;

        // No paging happens while all rows already fit in the viewport.
        if (contentHeight > viewportHeight)
        {
            float thresholdDistance = 5f;

            float currentScrollPosition = contentPanel.anchoredPosition.y;

            float distanceToBottom = contentHeight - viewportHeight - currentScrollPosition;

            // Requiring existing rows stops an empty or failed list from asking for more pages.
            // isLoading stops repeated scroll events from stacking loads.
            if (distanceToBottom <= thresholdDistance && !isLoading && leaderboardEntries.Count > 0)
            {
                LoadMoreEntries();
            }
        }
    }

    public void PopulateLeaderboard(List<LeaderboardEntry> leaderboardData, bool clear = false)
    {
        // Rows are cleared before the null and empty checks, so an error or empty result leaves
        // the list blank.
        if (clear == true)
        {
            foreach (var entry in leaderboardEntries)
            {
                Destroy(entry.gameObject);
            }
            leaderboardEntries.Clear();
        }

        // A null list means the download failed; an empty list means there are no entries.
        if (leaderboardData == null)
        {
            errorText.SetActive(true);
            return;
        }
        if (leaderboardData.Count == 0)
        {
            emptyText.SetActive(true);
            return;
        }

        RectTransform targetElement = null;

        for (int i = 0; i < leaderboardData.Count; i++)
        {
            var entryData = leaderboardData[i];

            var entry = Instantiate(leaderboardEntryPrefabs[Random.Range(0, leaderboardEntryPrefabs.Length)], leaderboardParent);
            entry.SetupElement(entryData);

            // && binds tighter than ||, so this reads as (local player and not TopPlayers) or
            // first row. Later matches overwrite earlier ones. On AroundPlayer and PlayerFriends
            // the local player's row becomes the snap target when present; otherwise the first row
            // of this batch does, which is the first new row when appending.
            if (entryData.isLocalPlayer == true && CurrentLeaderboardType != LeaderboardType.TopPlayers || i == 0)
            {
                targetElement = entry.GetComponent<RectTransform>();
            }

            leaderboardEntries.Add(entry);
        }

        if(targetElement != null)
		{
            // Deferred to a coroutine because the new rows have no final layout positions yet in
            // this frame.
            StartCoroutine(SnapTo(targetElement));
        }
    }

    public void ShowNextLeaderboard()
    {
        if (isLoading == true)
        {
            return;
        }

        // The index wraps from the last value to the first; ShowPreviousLeaderboard mirrors this
        // in the other direction.
        LeaderboardType[] leaderboardTypes = (LeaderboardType[])System.Enum.GetValues(typeof(LeaderboardType));
        int currentIndex = System.Array.IndexOf(leaderboardTypes, CurrentLeaderboardType);

        currentIndex++;
        if (currentIndex >= leaderboardTypes.Length)
        {
            currentIndex = 0;
        }

        currentPage = 1;
        CurrentLeaderboardType = leaderboardTypes[currentIndex];
        UpdateLeaderboard();
    }

    public void ShowPreviousLeaderboard()
    {
        if (isLoading == true)
        {
            return;
        }

        LeaderboardType[] leaderboardTypes = (LeaderboardType[])System.Enum.GetValues(typeof(LeaderboardType));
        int currentIndex = System.Array.IndexOf(leaderboardTypes, CurrentLeaderboardType);

        currentIndex--;
        if (currentIndex < 0)
        {
            currentIndex = leaderboardTypes.Length - 1;
        }

        currentPage = 1;
        CurrentLeaderboardType = leaderboardTypes[currentIndex];
        UpdateLeaderboard();
    }

    /// <summary>
    /// Toggle callback: only the toggle being switched on acts. UpdateLeaderboard sets isOn itself
    /// while isLoading is still true, so that callback returns here instead of starting a second
    /// load.
    /// </summary>
    public void SelectTopLeaderboardToggle(bool isOn)
    {
        if (isLoading == true)
        {
            return;
        }

        if (isOn == false)
        {
            return;
        }

        // Re-selecting the type already shown does not reload it.
        if (CurrentLeaderboardType == LeaderboardType.TopPlayers)
        {
            return;
        }

        currentPage = 1;
        CurrentLeaderboardType = LeaderboardType.TopPlayers;
        UpdateLeaderboard();
    }

    public void SelectAroundLeaderboardToggle(bool isOn)
    {
        if (isLoading == true)
        {
            return;
        }

        if (isOn == false)
        {
            return;
        }

        if (CurrentLeaderboardType == LeaderboardType.AroundPlayer)
        {
            return;
        }

        currentPage = 1;
        CurrentLeaderboardType = LeaderboardType.AroundPlayer;
        UpdateLeaderboard();
    }

    public void SelectFriendsLeaderboardToggle(bool isOn)
    {
        if (isLoading == true)
        {
            return;
        }

        if (isOn == false)
        {
            return;
        }

        if (CurrentLeaderboardType == LeaderboardType.PlayerFriends)
        {
            return;
        }

        currentPage = 1;
        CurrentLeaderboardType = LeaderboardType.PlayerFriends;
        UpdateLeaderboard();
    }

    /// <summary>
    /// Reloads page 1 of the current type; a cached page is reused rather than downloaded again.
    /// </summary>
    public void DownloadCurrentLeaderboardData()
    {
        currentPage = 1;
        UpdateLeaderboard();
    }

    /// <summary>
    /// Callers don't wait on this async void method, so isLoading is set before the first await to
    /// block the other entry points until it finishes.
    /// </summary>
    private async void UpdateLeaderboard()
    {
        if(isLoading == true)
		{
            return;
		}

        isLoading = true;

        DisableAllToggles();

        loadingAnimation.SetActive(true);
        loadingMoreAnimation.SetActive(false);

        errorText.SetActive(false);
        emptyText.SetActive(false);

        // Old rows are removed before the fetch, so only the loading animation shows while
        // waiting.
        foreach (var entry in leaderboardEntries)
        {
            Destroy(entry.gameObject);
        }
        leaderboardEntries.Clear();

        List<LeaderboardEntry> leaderboardData = null;

        // The type cannot change during the await, because every switcher returns while isLoading
        // is true.
        string cacheKey = GenerateCacheKey(CurrentLeaderboardType, currentPage);

        if (leaderboardCache.ContainsKey(cacheKey))
		{
            leaderboardData = leaderboardCache[cacheKey];
		}
		else
		{
            switch (CurrentLeaderboardType)
            {
                case LeaderboardType.TopPlayers:
                    leaderboardData = await GetTopPlayersAsync(currentPage, entriesPerPage);
                    break;
                case LeaderboardType.AroundPlayer:
                    leaderboardData = await GetPlayersAroundAsync(currentPage, entriesPerPage);
                    break;
                case LeaderboardType.PlayerFriends:
                    leaderboardData = await GetPlayerFriendsAsync(currentPage, entriesPerPage);
                    break;
            }

            // Failed downloads are not cached, so the next visit retries them; an empty list is
            // cached.
            if (leaderboardData != null)
            {
                leaderboardCache[cacheKey] = leaderboardData;
            }
        }

        // Brings the matching toggle in line with the type, which matters after next/previous
        // calls that bypass the toggles.
        switch (CurrentLeaderboardType)
        {
            case LeaderboardType.TopPlayers:
                topPlayersToggle.isOn = true;
                topToggleFeedback?.PlayFeedbacks();
                break;
            case LeaderboardType.AroundPlayer:
                aroundPlayerToggle.isOn = true;
                aroundToggleFeedback?.PlayFeedbacks();
                break;
            case LeaderboardType.PlayerFriends:
                playerFriendsToggle.isOn = true;
                friendsToggleFeedback?.PlayFeedbacks();
                break;
        }

        leaderboardRectFeedback?.PlayFeedbacks();

        loadingAnimation.SetActive(false);

        EnableAllToggles();

        // Cleared before PopulateLeaderboard, so the scroll check can load more as soon as rows
        // exist.
        isLoading = false;

        PopulateLeaderboard(leaderboardData, true);
    }
    private void DisableAllToggles()
	{
        topPlayersToggle.interactable = false;
        aroundPlayerToggle.interactable = false;
        playerFriendsToggle.interactable = false;
    }

    private void EnableAllToggles()
	{
        topPlayersToggle.interactable = true;
        aroundPlayerToggle.interactable = true;
        playerFriendsToggle.interactable = true;
    }

    /// <summary>
    /// Only TopPlayers is paged. currentPage advances before the request and goes back on an empty
    /// or failed result, so the next scroll asks for the same page again.
    /// </summary>
    private async void LoadMoreEntries()
    {
        if(CurrentLeaderboardType != LeaderboardType.TopPlayers)
		{
            return;
		}

        if(isLoading == true)
		{
            return;
		}

        isLoading = true;

        DisableAllToggles();

        loadingMoreAnimation.SetActive(true);
        loadingAnimation.SetActive(false);

        currentPage++;

        List<LeaderboardEntry> leaderboardData = null;

        string cacheKey = GenerateCacheKey(CurrentLeaderboardType, currentPage);

        if (leaderboardCache.ContainsKey(cacheKey))
        {
            leaderboardData = leaderboardCache[cacheKey];
        }
        else
        {            
            // Only TopPlayers reaches this point, because of the guard at the top.
            leaderboardData = await GetTopPlayersAsync(currentPage, entriesPerPage);
            
            if (leaderboardData != null)
            {
                leaderboardCache[cacheKey] = leaderboardData;
            }
        }
        
        loadingMoreAnimation.SetActive(false);

        EnableAllToggles();

        isLoading = false;

        // Toggles and isLoading are already restored before this early return, so the view stays
        // usable after the last page.
        if (leaderboardData == null || leaderboardData.Count == 0)
        {
            Debug.Log("No more leaderboard entries to load.");
            currentPage--;
            return;
        }

        // Appends to the existing rows because clear is false.
        PopulateLeaderboard(leaderboardData, false);
    }

    /// <summary>
    /// The range is 1-based ranks: page 1 requests 1..20 and page 2 requests 21..40.
    /// </summary>
    private async Task<List<LeaderboardEntry>> GetTopPlayersAsync(int page, int entriesPerPage) 
    {
        return await OnlinePlatformManager.Instance.DownloadLeaderboardAsync(LeaderboardType.TopPlayers,
            page * entriesPerPage - entriesPerPage + 1,
            (page * entriesPerPage),
            leaderboardName);
    }

    /// <summary>
    /// Page 1 asks for -10 to 10 (20 / 2 on each side), a window around zero. Later pages use
    /// 1-based ranks like GetTopPlayersAsync, so page 2 asks for 21..40.
    /// </summary>
    private async Task<List<LeaderboardEntry>> GetPlayersAroundAsync(int page, int entriesPerPage)
    {
        int downloadRangeStart = 0;
        int downloadRangeEnd = 0;

        if (page == 1)
        {
            downloadRangeStart = -(entriesPerPage / 2);
            downloadRangeEnd = (entriesPerPage / 2);
        }
        else
        {
            downloadRangeStart = ((page - 1) * entriesPerPage) + 1;
            downloadRangeEnd = downloadRangeStart + entriesPerPage - 1;
        }

        return await OnlinePlatformManager.Instance.DownloadLeaderboardAsync(LeaderboardType.AroundPlayer,
            downloadRangeStart, 
            downloadRangeEnd,
            leaderboardName);
    }

    /// <summary>
    /// Same 1-based range as GetTopPlayersAsync: page 1 is 1..20.
    /// </summary>
    private async Task<List<LeaderboardEntry>> GetPlayerFriendsAsync(int page, int entriesPerPage)
    {
        return await OnlinePlatformManager.Instance.DownloadLeaderboardAsync(LeaderboardType.PlayerFriends,
            page * entriesPerPage - entriesPerPage + 1,
            (page * entriesPerPage),
            leaderboardName);
    }

    /// <summary>
    /// Waits to the end of the frame, forces a canvas rebuild, then waits again, so that
    /// target.position reflects the new layout before it is read.
    /// </summary>
    private System.Collections.IEnumerator SnapTo(RectTransform target) 
    {
        //Wait a frame
        yield return new WaitForEndOfFrame();
        //Force canvas update
        Canvas.ForceUpdateCanvases();
        yield return new WaitForEndOfFrame();

        // The content's position minus the target's, both taken in the ScrollRect's local space,
        // is the offset that brings the target to the ScrollRect's origin. The added (0, -125)
        // shifts the content 125 units down from there.
        contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.position) + new Vector2(0, -125);
    }
}
