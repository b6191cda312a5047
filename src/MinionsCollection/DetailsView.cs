using UnityEngine;
using UnityEngine.UI;

namespace MinionsCollection
{
    /// <summary>
    /// The details panel of one collection card.
    /// </summary>
    public class DetailsView : MonoBehaviour
    {
        [SerializeField] private GameObject
            panel;
        [SerializeField] private Image
            weapon;
        [SerializeField] private Text
            number;
        [SerializeField] private Text
            coinsProduce;
        [SerializeField] private Text
            rarityProgress;

        public void OpenView(Item item)
        {
            this.weapon.sprite = item.Weapon.sprite;
            this.number.text = item.Number.text;
            this.coinsProduce.text = item.CoinsProduce.text;
            this.rarityProgress.text = item.RarityProgressText.text;
            this.panel.SetActive(true);
        }
    }
}
