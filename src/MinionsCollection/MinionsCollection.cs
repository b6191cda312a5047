/*
 * Drives the category selector of the minion collection screen: five tab buttons, with an active
 * and an inactive sprite each, and five scroll views of minion images. A tab click either hands
 * the switch to ItemsCollection's card view, when that view is selected, or shows the matching
 * scroll view itself. ItemsCollection calls UpdateCategorySelectorUI back to highlight the tab. It
 * also shows a notice mark two seconds after a minion is discovered and hides it when the panel
 * opens, together with refreshing the "unlocked/total" count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MinionsCollection
{
    public class MinionsCollection : MonoBehaviour
    {
        [SerializeField]
        private Image[]
            normalImagesList;
        [SerializeField]
        private Image[]
            normalWeaponList;
        [SerializeField]
        private Image[]
            bronzeImagesList;
        [SerializeField]
        private Image[]
            bronzeWeaponList;
        [SerializeField]
        private Image[]
            silverImageList;
        [SerializeField]
        private Image[]
            silverWeaponList;
        [SerializeField]
        private Image[]
            goldImageList;
        [SerializeField]
        private Image[]
            goldWeaponList;
        [SerializeField]
        private Image[]
            diamondImageList;
        [SerializeField]
        private Image[]
            diamondWeaponList;

        [SerializeField]
        private Sprite 
            normalCellSpr;

        [SerializeField]
        private Sprite 
            bronzeCellSpr;

        [SerializeField]
        private Sprite 
            silverCellSpr;

        [SerializeField]
        private Sprite 
            goldCellSpr;

        [SerializeField]
        private Sprite
            diamondCellSpr;

        [SerializeField]
        private Text
            unlockedText;
        [SerializeField]
        private GameObject
            exclamation;

        [SerializeField]
        private Image
            normalBtnImg;
        [SerializeField]
        private Image
            bronzeBtnImg;
        [SerializeField]
        private Image
            silverBtnImg;
        [SerializeField]
        private Image
            goldBtnImg;
        [SerializeField]
        private Image
            diamondBtnImg;

        [SerializeField]
        private Sprite
            normalActiveSpr;
        [SerializeField]
        private Sprite
            normalUnactiveSpr;

        [SerializeField]
        private Sprite
            bronzeActiveSpr;
        [SerializeField]
        private Sprite
            bronzeUnactiveSpr;

        [SerializeField]
        private Sprite
            silverActiveSpr;
        [SerializeField]
        private Sprite
            silverUnactiveSpr;

        [SerializeField]
        private Sprite
            goldActiveSpr;
        [SerializeField]
        private Sprite
            goldUnactiveSpr;

        [SerializeField]
        private Sprite
            diamondActiveSpr;
        [SerializeField]
        private Sprite
            diamondUnactiveSpr;

        [SerializeField]
        private Sprite[]
            grayWeaponsList;
        [SerializeField]
        private Sprite
            lockedMinionCell;

        [SerializeField]
        private GameObject
            normalScrollView;
        [SerializeField]
        private GameObject
            bronzeScrollView;
        [SerializeField]
        private GameObject
            silverScrollView;
        [SerializeField]
        private GameObject
            goldScrollView;
        [SerializeField]
        private GameObject
            diamondScrollView;

        /// <summary>
        /// Uses Invoke by name, so the mark appears two seconds later, and renaming
        /// DisplayExclamation would stop it without a compile error.
        /// </summary>
        public void OnMinionDiscovered()
        {
            Invoke("DisplayExclamation", 2f);
        }

        private void DisplayExclamation()
        {
            this.exclamation.SetActive(true);
        }


        /// <summary>
        /// In the card view the switch is handed over and the method returns early, so the scroll
        /// views and the unlocked count are not touched here. Otherwise every scroll view is hidden
        /// and every tab reset before the chosen one is shown and highlighted. A category outside
        /// 0–4 leaves everything hidden and inactive.
        /// </summary>
        public void OnClick_SelectCategory(int category)
        {
            SoundManager.Instance.PlaySound(Sounds.ButtonClick);

            if (ItemsCollection.Instance.GetItemsCollectionType())
            {
                ItemsCollection.Instance.OnClick_OpenCategory(category);
                return;
            }

            this.normalScrollView.SetActive(false);
            this.bronzeScrollView.SetActive(false);
            this.silverScrollView.SetActive(false);
            this.goldScrollView.SetActive(false);
            this.diamondScrollView.SetActive(false);

            this.normalBtnImg.sprite = this.normalUnactiveSpr;
            this.bronzeBtnImg.sprite = this.bronzeUnactiveSpr;
            this.silverBtnImg.sprite = this.silverUnactiveSpr;
            this.goldBtnImg.sprite = this.goldUnactiveSpr;
            this.diamondBtnImg.sprite = this.diamondUnactiveSpr;

            if (category == 0)
            {
                this.normalBtnImg.sprite = this.normalActiveSpr;
                this.normalScrollView.SetActive(true);
            }
            else
            if (category == 1)
            {
                this.bronzeBtnImg.sprite = this.bronzeActiveSpr;
                this.bronzeScrollView.SetActive(true);
            }
            else
            if (category == 2)
            {
                this.silverBtnImg.sprite = this.silverActiveSpr;
                this.silverScrollView.SetActive(true);
            }
            else
            if (category == 3)
            {
                this.goldBtnImg.sprite = this.goldActiveSpr;
                this.goldScrollView.SetActive(true);
            }
            else if (category == 4)
            {
                this.diamondBtnImg.sprite = this.diamondActiveSpr;
                this.diamondScrollView.SetActive(true);
            }

            OnOpenPanel();
        }

        /// <summary>
        /// Only the tab sprites change: every tab is reset to inactive, then the given one is
        /// highlighted. ItemsCollection.OnClick_OpenCategory calls it so the tabs match its panels.
        /// </summary>
        public void UpdateCategorySelectorUI(int category)
        {
            this.normalBtnImg.sprite = this.normalUnactiveSpr;
            this.bronzeBtnImg.sprite = this.bronzeUnactiveSpr;
            this.silverBtnImg.sprite = this.silverUnactiveSpr;
            this.goldBtnImg.sprite = this.goldUnactiveSpr;
            this.diamondBtnImg.sprite = this.diamondUnactiveSpr;

            if (category == 0)
            {
                this.normalBtnImg.sprite = this.normalActiveSpr;
            }
            else
            if (category == 1)
            {
                this.bronzeBtnImg.sprite = this.bronzeActiveSpr;
            }
            else
            if (category == 2)
            {
                this.silverBtnImg.sprite = this.silverActiveSpr;
            }
            else
            if (category == 3)
            {
                this.goldBtnImg.sprite = this.goldActiveSpr;
            }
            else if (category == 4)
            {
                this.diamondBtnImg.sprite = this.diamondActiveSpr;
            }
        }

        /// <summary>
        /// The count is the 1-based last unlocked minion over the number of minion sprites; for
        /// example, 42/250 after minion 41 is unlocked.
        /// </summary>
        public void OnOpenPanel()
        {
            exclamation.SetActive(false);
            this.unlockedText.text = (MinionsManager.Instance.LastUnlockedMinion + 1).ToString() + "/" + MinionsManager.Instance.Sprites.Count.ToString();
        }
    }
}
