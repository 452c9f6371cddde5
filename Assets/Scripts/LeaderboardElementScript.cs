/*
 * Fills one leaderboard row's rank, name and score text from a LeaderboardEntry, and tints its
 * background when the entry is the local player.
 */
using MoorhuhnCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardElementScript : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI rankText;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private Image backgroundImageRenderer;
    [SerializeField] private Color localPlayerBGColor;

    public void SetupElement(LeaderboardEntry data)
	{
        rankText.text = data.rank.ToString();
        nameText.text = data.playerName;
        scoreText.text = data.score.ToString();

        // Other rows keep the prefab's background colour, because nothing resets it here.
        if(data.isLocalPlayer == true)
		{
            backgroundImageRenderer.color = localPlayerBGColor;
		}
    }
}
