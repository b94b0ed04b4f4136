using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row: rank, name and score.
/// </summary>
public class HiScore : MonoBehaviour
{
    public Text txtStt;
    public Text txtName;
    public Text txtScore;

    public void setStt(int stt)
    {
        txtStt.text = stt.ToString();
    }

    public void setName(string name)
    {
        txtName.text = name;
    }

    public void setScore(int score)
    {
        txtScore.text = score.ToString();
    }
}
