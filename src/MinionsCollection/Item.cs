/*
 * A collection card for one minion shows its 1-based number, weapon sprite, coin output and rarity
 * progress out of 7. ItemsCollection calls Setup once, when the card is first spawned, with the
 * minion index and its WExp upgrade cost. Setup reads the saved rarity level and recovers the
 * unboosted production from the GameMath production list. An upgrade raises the level, writes base
 * times the new factor back into that list and has ItemsCollection save the level and deduct the
 * cost.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MinionsCollection
{
    public class Item : MonoBehaviour
    {
        [SerializeField] public Image
            RarityHeader;
        [SerializeField] public Text 
            Number;
        [SerializeField] public Image 
            Background;
        [SerializeField] public Image 
            Weapon;
        [SerializeField] public Text 
            CoinsProduce;

        [SerializeField] public Image 
            RarityProgressSlider;
        [SerializeField] public Text
            RarityProgressText;

        [SerializeField] public Text 
            UpgradeCostText;
        [SerializeField] public Image 
            UpgradeButton;

        private int
            index;
        private int
            wExpCost;

        private int
            rarityLevel;

        private double
            baseProduction;

        bool
            unlocked;

        /// <summary>
        /// Must run before the card is used, because index, cost, rarity level and base production
        /// are only set here. It also marks the card unlocked, which opens the details view on
        /// click.
        /// </summary>
        public void Setup(int number, int baseWExp)
        {
            unlocked = true;
            this.Number.text = (number + 1).ToString();
            this.Weapon.sprite = MinionsManager.Instance.Sprites[number];
            this.wExpCost = baseWExp;
            this.rarityLevel = ItemsCollection.Instance.GetRarityLevel(number);
            // The production list already holds the saved level's boost, so the base is that value
            // divided by the level's factor; later upgrades multiply from it and do not compound.
            baseProduction = Engine.GameMath.GetCoinsAmountMinionProduce(number) / ItemsCollection.Instance.GetProduceCoinsFactor(rarityLevel);
            this.CoinsProduce.text = Utilities.NiceCurrencyFormat(Engine.GameMath.GetCoinsAmountMinionProduce(number),2);
            this.index = number;
            this.UpgradeCostText.text = wExpCost.ToString();
            UpdateRarityUI();
        }


        /// <summary>
        /// The level is shown 1-based out of 7, and the slider fills as level / 6, so level 3 shows
        /// "4/7" at 0.5. The header sprite is looked up at level - 1, so level 1 uses the first
        /// rarity sprite. The upgrade button hides from level 6 on. The coin label is read again
        /// from the production list, and the button colour is refreshed against the current WExp
        /// total.
        /// </summary>
        private void UpdateRarityUI()
        {
            if (rarityLevel > 0)
            {
                RarityProgressText.text = (rarityLevel + 1).ToString() + "/7";
                RarityProgressSlider.fillAmount = rarityLevel / 6f;
                RarityHeader.sprite = ItemsCollection.Instance.GetRaritySprite(rarityLevel - 1);
                UpgradeButton.gameObject.SetActive(!(rarityLevel >= 6));
            } else
            {
                RarityProgressText.text = "1/7";
                UpgradeButton.gameObject.SetActive(true);
            }
            RarityHeader.gameObject.SetActive(true);

            this.CoinsProduce.text = Utilities.NiceCurrencyFormat(Engine.GameMath.GetCoinsAmountMinionProduce(index), 2);

            UpdateButtonColor();

        }

        /// <summary>
        /// Nothing happens unless the WExp total covers this card's cost.
        /// </summary>
        public void OnClick_Upgrade()
        {
            if (ItemsCollection.Instance.GetWExp() >= wExpCost)
            {
                UpgradeRarity();
            }
        }

        public void OnClick_DetailsView()
        {
            // Cards that never went through Setup stay locked and ignore clicks.
            if (this.unlocked)
            {
                DetailsView detailsView = ItemsCollection.Instance.gameObject.GetComponent<DetailsView>();
                detailsView.OpenView(this);
                SoundManager.Instance.PlaySound(Sounds.ButtonClick);
            }
        }

        public int GetIndex()
        {
            return index;
        }

        public int GetRarityLevel()
        {
            return rarityLevel;
        }

        public double GetWExpCost()
        {
            return wExpCost;
        }

        /// <summary>
        /// Funds are checked only in OnClick_Upgrade; this method always spends the cost. Example:
        /// base 100, level 1 to 2 stores 100 × 1.3 = 130, not 120 × 1.3, because the factor always
        /// applies to the base.
        /// </summary>
        public void UpgradeRarity()
        {
            rarityLevel++;
            UpdateRarityUI();
            if (rarityLevel >= 6) UpgradeButton.gameObject.SetActive(false);

            double newProduceValue = this.baseProduction * ItemsCollection.Instance.GetProduceCoinsFactor(rarityLevel);
            Engine.GameMath.SetValueIntoMinionsProduceList(index, newProduceValue);
            // Written again here because UpdateRarityUI read the list before the new value was
            // stored.
            this.CoinsProduce.text = Utilities.NiceCurrencyFormat(Engine.GameMath.GetCoinsAmountMinionProduce(index), 2);

            // Actualizamos la Rareza en el ItemsCollection
            ItemsCollection.Instance.UpdateRarityLevel(index, rarityLevel);
            // Runs last, so the cost is taken after the level is saved and every button in the
            // open panel is recoloured for the new total.
            ItemsCollection.Instance.DecreaseWExp(wExpCost);
        }

        /// <summary>
        /// Green when the total covers the cost, so a cost equal to the total shows green.
        /// </summary>
        public void UpdateButtonColor()
        {
            UpgradeButton.sprite = wExpCost <= ItemsCollection.Instance.GetWExp() ? ItemsCollection.Instance.UpgradeItemGreenButton : ItemsCollection.Instance.UpgradeItemGrayButton;
        }

        public double GetBaseProduction()
        {
            return baseProduction;
        }
    }
}
