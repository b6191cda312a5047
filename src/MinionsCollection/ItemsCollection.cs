/*
 * Owns the WExp currency, the per-minion rarity levels and the five category panels of upgrade
 * cards (normal, bronze, silver, gold, diamond, 50 minions each). Start builds the cost table,
 * loads saved levels from a JSON file, boosts the GameMath production list by each saved level's
 * factor, and then runs Init one second later to choose between this card view and the plain image
 * view. Opening a category spawns cards in index order up to the highest minion reached. Cards
 * call back in to read and spend WExp and to save their new rarity. WExp is stored in PlayerPrefs
 * under "WExp" whenever it changes.
 */
using DG.Tweening;
using Engine;
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

namespace MinionsCollection
{
    /// <summary>
    /// A wrapper object so JsonUtility, which cannot write a bare array at the top level, can save
    /// the levels.
    /// </summary>
    [Serializable]
    public class RarityLevelsData
    {
        public int[] RarityLevelsArray = new int[505];
    }

    /// <summary>
    /// One instance is reached through the static Instance, set in Awake, so other scripts must not
    /// use it before that runs.
    /// </summary>
    public class ItemsCollection : MonoBehaviour
    {
        public static ItemsCollection
            Instance;
        [SerializeField] private Text
            wExpTotalText;
        [SerializeField] private Text
            collectedText;
        [SerializeField] private GameObject
            weaponsCollectionPanel;

        [SerializeField] private GameObject
            itemsCollectionPanel;

        [SerializeField] private Item[] normalItems;
        [SerializeField] private Item[] bronzeItems;
        [SerializeField] private Item[] silverItems;
        [SerializeField] private Item[] goldItems;
        [SerializeField] private Item[] diamondItems;

        public Sprite
            UpgradeItemGreenButton;
        public Sprite
            UpgradeItemGrayButton;

        [SerializeField] private GameObject
            wExpPrefab;
        [SerializeField] private Transform
            canvasTransform;
        [SerializeField] private Transform
            collectionButtonTransform;

        /// <summary>
        /// True shows the upgrade-card view; false leaves MinionsCollection's plain image view in
        /// use.
        /// </summary>
        private bool
            itemsCollectionType;

        [SerializeField] private List<Sprite>
            rareSpritesList;
        [SerializeField] private List<Sprite>
            rareFrameSpritesList;

        /// <summary>
        /// The next index SpawnItem will accept; it only grows, so each card is set up once.
        /// </summary>
        private int
            lastSpawnedItemIndex;

        // Items Categories
        [SerializeField] private GameObject
            normalPanel;
        [SerializeField] private GameObject
            bronzePanel;
        [SerializeField] private GameObject
            silverPanel;
        [SerializeField] private GameObject
            goldPanel;
        [SerializeField] private GameObject
            diamondPanel;

        public Sprite
            normalSprite;
        public Sprite
            bronzeSprite;
        public Sprite
            silverSprite;
        public Sprite
            goldSprite;
        public Sprite
            diamondSprite;
   
        /// <summary>
        /// Starts at 10; the "WExp" key is written in this class but never read back in it.
        /// </summary>
        private int
            wExpTotal = 10;

        public RectTransform
            coinsRT;

        /// <summary>
        /// Upgrade cost per minion index, filled by SetupWExpItemsList.
        /// </summary>
        int[]
            wExpItemsCostArray = new int[505];

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Saved rarity level per minion index; 0 means never upgraded.
        /// </summary>
        private int[]
            rarityLevelsList = new int[505];

        void Start()
        {
            // The costs and the saved levels must be in place before any card is set up.
            SetupWExpItemsList();
            LoadRarityLevelsFromFile();
            SetupCoinsProductionList();
            // Called by name, so renaming Init breaks the call without a compile error.
            Invoke("Init", 1f);
        }

        #region SAVE SYSTEM

        /// <summary>
        /// Writes the whole array each time, replacing the previous file.
        /// </summary>
        private void SaveRarityLevelsIntoFile()
        {
            RarityLevelsData data = new RarityLevelsData();
            data.RarityLevelsArray = this.rarityLevelsList;
            File.WriteAllText(Application.persistentDataPath + "/rarityLevels.dat", JsonUtility.ToJson(data));
        }

        /// <summary>
        /// A missing file, a null result or an empty array leaves the default all-zero levels in
        /// place.
        /// </summary>
        private void LoadRarityLevelsFromFile()
        {
            if (File.Exists(Application.persistentDataPath + "/rarityLevels.dat"))
            {
                RarityLevelsData data = JsonUtility.FromJson<RarityLevelsData>(File.ReadAllText(Application.persistentDataPath + "/rarityLevels.dat"));
                if(data != null && data.RarityLevelsArray != null && data.RarityLevelsArray.Length > 0)
                {
                    this.rarityLevelsList = data.RarityLevelsArray;
                }
            }
        }

        /// <summary>
        /// Static and file-only: levels already loaded into an instance stay in memory.
        /// </summary>
        public static void RemoveSave()
        {
            if (File.Exists(Application.persistentDataPath + "/rarityLevels.dat"))
            {
                File.Delete(Application.persistentDataPath + "/rarityLevels.dat");
            }
            print("saves removed from rarity levels");
        }

        /// <summary>
        /// Must run once, after loading: it multiplies the current list entry, so a second run
        /// would boost twice. Example: entry 100 at saved level 2 becomes 130, and Item.Setup later
        /// divides 130 by 1.3 to get back 100.
        /// </summary>
        private void SetupCoinsProductionList()
        {
            for (int i = 0; i < rarityLevelsList.Length; i++)
            {
                int savedRarityLevel = rarityLevelsList[i];

                if (savedRarityLevel > 0)
                {                  
                    double baseProduction = Engine.GameMath.GetCoinsAmountMinionProduce(i);
                    double multiply = baseProduction * GetProduceCoinsFactor(savedRarityLevel);
                    Engine.GameMath.SetValueIntoMinionsProduceList(i, multiply);
                }

            }
        }

        #endregion SAVE SYSTEM



        public bool IsItemCollectionActive()
        {
            return this.itemsCollectionPanel.gameObject.activeSelf;
        }

        /// <summary>
        /// PlayerPrefs returns 0 when "ItemsCollection" is unset. In that case the card view is
        /// chosen, 2 is stored and the Collection_2 event is sent. Afterwards 2 means the card view
        /// and any other stored value means the image view. The panel's active state follows the
        /// choice.
        /// </summary>
        private void Init()
        {
            int collectionType = PlayerPrefs.GetInt("ItemsCollection");

            // Tipo 0 = no hay tipo seteado
            if (collectionType == 0)
            {
                itemsCollectionType = true;

                if (this.itemsCollectionType)
                {
                    PlayerPrefs.SetInt("ItemsCollection", 2);
                } else
                {
                    PlayerPrefs.SetInt("ItemsCollection", 1);
                }

                // Mandamos el evento
                if (this.itemsCollectionType)
                {
                    SingletonBehaviour<AnalyticsManager>.Instance.SendEvent(AnalyticsEvent.Collection_2);
                } else
                {
                    SingletonBehaviour<AnalyticsManager>.Instance.SendEvent(AnalyticsEvent.Collection_1);
                }

            }

            else
            {
                itemsCollectionType = collectionType == 2;
            }

            if (itemsCollectionType)
            {
                itemsCollectionPanel.SetActive(true);
            }
            else
            {
                itemsCollectionPanel.SetActive(false);
            }
        }


        /// <summary>
        /// Cost rises by 1 after index 11 and then after every further 10 indices. Traced: indices
        /// 0–11 cost 1, 12–21 cost 2, 22–31 cost 3, so index 25 costs 3.
        /// </summary>
        private void SetupWExpItemsList()
        {
            int upToNumber = 10;
            int wexp = 1;

            for (int i = 0; i < wExpItemsCostArray.Length; i++)
            {
                wExpItemsCostArray[i] = wexp;
                if (i > upToNumber)
                {
                    upToNumber += 10;
                    wexp += 1;
                }
            }
        }

        /// <summary>
        /// Only acts in the card view. It opens the category holding the last unlocked minion, in
        /// bands of 50; for example, minion 120 opens category 2 (silver). At 250 or above no
        /// category opens.
        /// </summary>
        public void OnClick_CollectionPanel()
        {
            if (itemsCollectionType)
            {
                collectedText.text = (MinionsManager.Instance.LastUnlockedMinion + 1).ToString() + "/" + MinionsManager.Instance.Sprites.Count.ToString();

                if (MinionsManager.Instance.LastUnlockedMinion < 50)
                {
                    OnClick_OpenCategory(0);
                } else
                if (MinionsManager.Instance.LastUnlockedMinion >= 50 && MinionsManager.Instance.LastUnlockedMinion < 100)
                {
                    OnClick_OpenCategory(1);
                }
                else
                if (MinionsManager.Instance.LastUnlockedMinion >= 100 && MinionsManager.Instance.LastUnlockedMinion < 150)
                {
                    OnClick_OpenCategory(2);
                }
                else
                if (MinionsManager.Instance.LastUnlockedMinion >= 150 && MinionsManager.Instance.LastUnlockedMinion < 200)
                {
                    OnClick_OpenCategory(3);
                }
                else
                if (MinionsManager.Instance.LastUnlockedMinion >= 200 && MinionsManager.Instance.LastUnlockedMinion < 250)
                {
                    OnClick_OpenCategory(4);
                }

            }
        }

        /// <summary>
        /// Accepts only the next index in sequence, so calls for cards already set up do nothing.
        /// An index of 250 or more advances the counter without setting up a card.
        /// </summary>
        private void SpawnItem(int index)
        {
            if (index == lastSpawnedItemIndex)
            {
                lastSpawnedItemIndex += 1;

                if (index < 50)
                {
                    this.normalItems[index].Setup(index, wExpItemsCostArray[index]);
                }
                else
                if (index >= 50 && index < 100)
                {
                    this.bronzeItems[index - 50].Setup(index, wExpItemsCostArray[index]);
                }
                else
                if (index >= 100 && index < 150)
                {
                    this.silverItems[index - 100].Setup(index, wExpItemsCostArray[index]);
                }
                else
                if (index >= 150 && index < 200)
                {
                    this.goldItems[index - 150].Setup(index, wExpItemsCostArray[index]);
                } else
                 if (index >= 200 && index < 250)
                {
                    this.diamondItems[index - 200].Setup(index, wExpItemsCostArray[index]);
                }
            }
        }

        /// <summary>
        /// Returned as double, although the total is held as an int.
        /// </summary>
        public double GetWExp()
        {
            return wExpTotal;
        }

        /// <summary>
        /// Saved with SetInt, as TrySpawnWExp and Test_Add1000WExp save it.
        /// </summary>
        public void DecreaseWExp(int value)
        {
            this.wExpTotal -= value;
            PlayerPrefs.SetInt("WExp", wExpTotal);
            this.wExpTotalText.text = Utilities.NiceCurrencyFormat(wExpTotal,2);

            if (normalPanel.activeSelf)
            {
                UpdateButtonsColor(50);
            } else if (bronzePanel.activeSelf)
            {
                UpdateButtonsColor(100);
            }
            else if (silverPanel.activeSelf)
            {
                UpdateButtonsColor(150);
            }
            else if (goldPanel.activeSelf)
            {
                UpdateButtonsColor(200);
            }
            else if (diamondPanel.activeSelf)
            {
                UpdateButtonsColor(250);
            }

        }

        /// <summary>
        /// Does nothing until the tutorial is finished. Unity's integer Random.Range excludes 100,
        /// so values 0–15 of 0–99 give a 16% drop chance. The value is credited and saved at once;
        /// the icon is only visual and is destroyed after 1.2 s, which matches the 0.4 s rise plus
        /// the 0.8 s move to the collection button.
        /// </summary>
        public void TrySpawnWExp(Minion m)
        {
            if (SingletonBehaviour<TutorialManager>.Instance.currentStep != TutorialStep.Finished) return;

            if(UnityEngine.Random.Range(0,100) <= 15)
            {
                SoundManager.Instance.PlaySound(Sounds.CoinProduce);
                GameObject wExp = GameObject.Instantiate(wExpPrefab);
                // Parenting to the cell and zeroing the anchored position places the icon on the
                // minion. It is then moved under the canvas, and its world position is kept.
                wExp.transform.SetParent(m.GetCell().transform);
                wExp.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                wExp.transform.SetParent(this.canvasTransform);
                wExp.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                wExp.transform.SetSiblingIndex(7);

                int wExpValue = GetWExpPrefabValue(m.Index);
                wExp.GetComponentInChildren<Text>().text = wExpValue.ToString();

                this.wExpTotal += wExpValue;
                PlayerPrefs.SetInt("WExp", wExpTotal);
                this.wExpTotalText.text = Utilities.NiceCurrencyFormat(wExpTotal, 2);

                wExp.transform.DOMoveY(wExp.transform.position.y + 30f, 0.4f).OnComplete(()=> {
                    wExp.transform.DOMove(this.collectionButtonTransform.position, 0.8f);
                });
                wExp.transform.DOScale(new Vector3(0.4f, 0.4f, 1f), 1.2f);
                Destroy(wExp, 1.2f);
            }
        }

        /// <summary>
        /// One more WExp per band of 101 minion indices: 0–100 give 1, 101–201 give 2, and so on up
        /// to 5 for 404–504. Indices of 505 or more fall back to 1.
        /// </summary>
        public int GetWExpPrefabValue(int index)
        {
            if (index < 101)
            {
                return 1;
            } else if (index >= 101 && index < 202){
                return 2;
            } else if (index >= 202 && index < 303)
            {
                return 3;
            } else if (index >= 303 && index < 404)
            {
                return 4;
            } else if (index >= 404 && index < 505)
            {
                return 5;
            }

            return 1;
        }

        public Sprite GetRaritySprite(int index)
        {
            return rareSpritesList[index];
        }

        public Sprite GetRarityFrameSprite(int index)
        {
            return rareFrameSpritesList[index];
        }

        /// <summary>
        /// Sets the total to 1000 rather than adding to it, and saves it.
        /// </summary>
        public void Test_Add1000WExp()
        {
            wExpTotal = 1000;
            PlayerPrefs.SetInt("WExp", wExpTotal);
            this.wExpTotalText.text = Utilities.NiceCurrencyFormat(wExpTotal, 2);
            print("wExpTotal added! "+ wExpTotal);
        }

        public bool GetItemsCollectionType()
        {
            return itemsCollectionType;
        }

        /// <summary>
        /// Hides every panel, then shows the chosen one and spawns cards up to the higher of the
        /// saved "HighestMinionLevelEvenReached" and the last unlocked minion; that key is read
        /// here but not written. Category values outside 0–4 leave every panel hidden. Spawning
        /// always starts from index 0, so opening a later category also sets up all earlier cards.
        /// </summary>
        public void OnClick_OpenCategory(int categoryIndex)
        {
            this.normalPanel.SetActive(false);
            this.bronzePanel.SetActive(false);
            this.silverPanel.SetActive(false);
            this.goldPanel.SetActive(false);
            this.diamondPanel.SetActive(false);

            GetComponent<MinionsCollection>().UpdateCategorySelectorUI(categoryIndex);

            int savedHighestMinionReached = PlayerPrefs.GetInt("HighestMinionLevelEvenReached");
            if (MinionsManager.Instance.LastUnlockedMinion > savedHighestMinionReached)
            {
                savedHighestMinionReached = MinionsManager.Instance.LastUnlockedMinion;
            }

            switch(categoryIndex)
            {
                case 0:
                    this.normalPanel.SetActive(true);
                    SpawnItems(savedHighestMinionReached, 50);
                    break;
                case 1:
                    this.bronzePanel.SetActive(true);
                    SpawnItems(savedHighestMinionReached, 100);
                    break;
                case 2:
                    this.silverPanel.SetActive(true);
                    SpawnItems(savedHighestMinionReached, 150);
                    break;
                case 3:
                    this.goldPanel.SetActive(true);
                    SpawnItems(savedHighestMinionReached, 200);
                    break;
                case 4:
                    this.diamondPanel.SetActive(true);
                    SpawnItems(savedHighestMinionReached, 250);
                    break;
            }

            GetComponent<AutoScroll>().To(savedHighestMinionReached);
        }

        /// <summary>
        /// At or below the limit, indices 0 through the reached one are spawned inclusive. Above
        /// it, 0 to limit - 1 are spawned. Example: reached 120 gives 0–49 with limit 50 and 0–120
        /// with limit 150.
        /// </summary>
        private void SpawnItems(int latestMinionEvenReached, int categoryLimit)
        {
            if (latestMinionEvenReached <= categoryLimit)
            {
                for (int i = 0; i <= latestMinionEvenReached; i++)
                {
                    SpawnItem(i);
                }
            }
            else
            {
                for (int i = 0; i < categoryLimit; i++)
                {
                    SpawnItem(i);
                }
            }
        }

        /// <summary>
        /// The argument is a category's upper bound, as DecreaseWExp passes it: 50 recolours the
        /// normal cards and 250 the diamond cards.
        /// </summary>
        private void UpdateButtonsColor(int index)
        {
            if (index <= 50)
            {
                for (int i = 0; i < normalItems.Length; i++)
                {
                    normalItems[i].UpdateButtonColor();
                }
            } else
            if (index > 50 && index <= 100)
            {
                for (int i = 0; i < bronzeItems.Length; i++)
                {
                    bronzeItems[i].UpdateButtonColor();
                }
            } else
            if (index > 100 &&  index <= 150)
            {
                for (int i = 0; i < silverItems.Length; i++)
                {
                    silverItems[i].UpdateButtonColor();
                }
            } else
            if (index > 150 && index <= 200)
            {
                for (int i = 0; i < goldItems.Length; i++)
                {
                    goldItems[i].UpdateButtonColor();
                }
            }
            else
            if (index > 200 && index <= 250)
            {
                for (int i = 0; i < diamondItems.Length; i++)
                {
                    diamondItems[i].UpdateButtonColor();
                }
            }
        }

        /// <summary>
        /// Saves the file on every change.
        /// </summary>
        public void UpdateRarityLevel(int index, int rarityLevel)
        {
            rarityLevelsList[index] = rarityLevel;

            SaveRarityLevelsIntoFile();
        }

        public int GetRarityLevel(int index)
        {
            return rarityLevelsList[index];
        }

        /// <summary>
        /// Float literals widen to double, so level 1 returns about 1.2000000477 rather than
        /// exactly 1.2. Levels outside 0–6 return 1.
        /// </summary>
        public double GetProduceCoinsFactor(int rarityLevel)
        {
            switch (rarityLevel)
            {
                case 0:
                    return 1f;
                case 1:
                    return 1.2f;
                case 2:
                    return 1.3f;
                case 3:
                    return 1.4f;
                case 4:
                    return 1.5f;
                case 5:
                    return 1.6f;
                case 6:
                    return 1.7f;
                default:
                    return 1f;
            }
        }

        /// <summary>
        /// Maps a global index to its category array, for example 163 to goldItems[13]. Indices of
        /// 250 or more throw.
        /// </summary>
        public Item GetItem(int index)
        {
            if (index < 50)
            {
                return normalItems[index];
            } else
            if (index >= 50 && index < 100)
            {
                return bronzeItems[index - 50];
            }
            else
            if (index >= 100 && index < 150)
            {
                return silverItems[index - 100];
            }
            else
            if (index >= 150 && index < 200)
            {
                return goldItems[index - 150];
            }
            else
            if (index >= 200 && index < 250)
            {
                return diamondItems[index - 200];
            }

            throw new Exception("ItemsCollection::GetItem:: wrong index " + index);
        }

        /// <summary>
        /// Run from the component's context menu in the editor to give each category's cards their
        /// background sprite.
        /// </summary>
        [ContextMenu("SetItemsSprites")]
        public void SetItemsSprites()
        {
            for (int i = 0; i < normalItems.Length; i++)
            {
                normalItems[i].Background.sprite = normalSprite;
            }
            for (int i = 0; i < bronzeItems.Length; i++)
            {
                bronzeItems[i].Background.sprite = bronzeSprite;
            }
            for (int i = 0; i < silverItems.Length; i++)
            {
                silverItems[i].Background.sprite = silverSprite;
            }
            for (int i = 0; i < goldItems.Length; i++)
            {
                goldItems[i].Background.sprite = goldSprite;
            }
            for (int i = 0; i < diamondItems.Length; i++)
            {
                diamondItems[i].Background.sprite = diamondSprite;
            }
        }
    }
}
