using UnityEngine;
using UnityEngine.UI;

namespace PickABoxMinigame
{
    /// <summary>
    /// The boxes' parent: it reveals the picked box's reward and adds its coins to the player's.
    /// </summary>
    public class PickABoxGame : MonoBehaviour, IReward
    {
        [SerializeField] private Text
            coinsText;

        private double
            coins;

        public void GiveRewardToUser(IBox box)
        {
            box.GetRewardGO().transform.localScale = Vector3.one;
            this.coins += (double) box.GetRewardValue();
            this.coinsText.text = Utilities.NiceCurrencyFormat(this.coins, 2);
        }
    }
}
