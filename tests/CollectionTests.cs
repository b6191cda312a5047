/*
 * Drives the collection screen with text commands passed to Start and Run, then checks the scene
 * objects, the PlayerPrefs values and the rarityLevels.dat file that the commands leave behind.
 * Each test begins with Start, and one test calls Start a second time to read saved state back.
 * Run sends further commands and returns their output, which some tests search for logged sounds
 * and choices. ActivePanel turns the five tier panels into the name of the one shown, which makes
 * tier checks a single string comparison.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MinionsCollection;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The collection screen, rarity upgrades, experience drops, card details, the tier
/// selector and the helpers.
/// </summary>
public class CollectionTests : SceneTest
{
    /// <summary>
    /// Ordered by tier, so panels[n] is the panel for tier n, as the band test indexes it.
    /// </summary>
    private static readonly string[]
        panels = { "NormalPanel", "BronzePanel", "SilverPanel", "GoldPanel", "DiamondPanel" };

    private static string ActivePanel()
    {
        // SingleOrDefault gives null when no panel is shown and throws when two are, so a test
        // also fails if tiers overlap.
        return panels.SingleOrDefault(panel => Find(panel).activeSelf);
    }

    [Fact]
    public void FirstRun_PicksTheItemCollection_AndTheButtonOpensTheTierOfTheLastMinion()
    {
        // With LastUnlockedMinion 120, cards 0 to 120 are unlocked, which gives 121 of 505 and
        // shows number 121 on Item120 and no number on Item121; 120 falls in the 100–149 band, so
        // the Silver tier opens.
        string output = Start("wait 1.02", "set MinionsManager LastUnlockedMinion 120", "ItemsCollection OnClick_CollectionPanel");

        Assert.Equal(2, PlayerPrefs.GetInt("ItemsCollection"));
        Assert.Single(Regex.Matches(output, "Collection_2"));
        Assert.Equal("121/505", TextOf("CollectedText"));
        Assert.Equal("SilverPanel", ActivePanel());
        Assert.Equal("silverActive", SpriteOf("SilverButton"));
        Assert.Equal("121", TextOf("Item120/Number"));
        Assert.Equal("", TextOf("Item121/Number"));
        Assert.Equal(1800f, Find("SilverPanel").GetComponent<RectTransform>().anchoredPosition.y);
        // Once the choice of 2 is saved, a second start does not log the collection choice again.
        Assert.DoesNotContain("Collection_2", Start("wait 1.02"));
    }

    [Fact]
    public void TheTierOpened_FollowsTheBandsOf50_AndNoneFrom250()
    {
        Start("wait 1.02");
        // Each pair sits on a band edge: 49 and 50 split tiers 0 and 1, and 149 and 150 split
        // tiers 2 and 3. For 250, no tier is opened, so the Diamond panel left by the 249 step is
        // still the one shown.
        foreach ((int minion, int tier) in new[] { (49, 0), (50, 1), (149, 2), (150, 3), (249, 4), (250, 4) })
        {
            Run("set MinionsManager LastUnlockedMinion " + minion, "ItemsCollection OnClick_CollectionPanel");
            Assert.Equal(panels[tier], ActivePanel());
        }
    }

    [Fact]
    public void CostTable_RisesBy1Every10Cards_From1()
    {
        Start("wait 1.02", "set MinionsManager LastUnlockedMinion 49", "ItemsCollection OnClick_CollectionPanel");

        // The cost steps up between cards 11 and 12 and between 21 and 22, and it reaches 5 by
        // card 49.
        Assert.Equal(new[] { "1", "1", "2", "2", "3", "5" }, new[] { 0, 11, 12, 21, 22, 49 }.Select(i => TextOf("Item" + i + "/UpgradeCost")));
    }

    [Fact]
    public void AffordableUpgrade_RaisesTheLevel_FromTheBaseProduction_AndSpendsTheCost()
    {
        Start("wait 1.02", "ItemsCollection OnClick_CollectionPanel");
        double production = Engine.GameMath.GetCoinsAmountMinionProduce(3);
        // Two upgrades of card 3 at cost 1 each take the level from 1/7 to 3/7. The saved value is
        // 2, production is 1.3 times the base, and the starting balance of 10 drops to 8.
        Run("Item3 OnClick_Upgrade", "Item3 OnClick_Upgrade");

        Assert.Equal("3/7", TextOf("Item3/RarityText"));
        Assert.Equal(production * 1.3f, Engine.GameMath.GetCoinsAmountMinionProduce(3), 6);
        Assert.Equal(Utilities.NiceCurrencyFormat(production * 1.3f, 2), TextOf("Item3/CoinsProduce"));
        Assert.Equal("rarity2", SpriteOf("Item3/RarityHeader"));
        Assert.Contains("\"RarityLevelsArray\":[0,0,0,2,0", File.ReadAllText(Path.Combine(this.DataDir, "rarityLevels.dat")));
        Assert.Equal("8", TextOf("WExpTotal"));
        Assert.Equal(8, PlayerPrefs.GetInt("WExp"));
    }

    [Fact]
    public void UnaffordableUpgrade_DoesNothing()
    {
        // The panel is opened again after raising LastUnlockedMinion so that card 120 is shown
        // unlocked; its cost is more than the starting balance of 10.
        Start("wait 1.02", "ItemsCollection OnClick_CollectionPanel", "set MinionsManager LastUnlockedMinion 120", "ItemsCollection OnClick_CollectionPanel");
        Run("Item120 OnClick_Upgrade");

        Assert.Equal("grayButton", SpriteOf("Item120/UpgradeButton"));
        Assert.Equal("1/7", TextOf("Item120/RarityText"));
        // An empty WExpTotal and no rarityLevels.dat show that neither the balance nor the save
        // was touched.
        Assert.Equal("", TextOf("WExpTotal"));
        Assert.False(File.Exists(Path.Combine(this.DataDir, "rarityLevels.dat")));
    }

    [Fact]
    public void Upgrades_StopAtTheSeventhStep_WhereTheButtonHides()
    {
        Start("wait 1.02", "ItemsCollection OnClick_CollectionPanel");
        // Six upgrades from the starting 1/7 reach the last step. The slider is then full and the
        // upgrade button hides.
        for (int i = 0; i < 6; i++)
        {
            Run("Item5 OnClick_Upgrade");
        }

        Assert.Equal("7/7", TextOf("Item5/RarityText"));
        Assert.Equal(1f, Find("Item5/RaritySlider").GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.False(Find("Item5/UpgradeButton").activeSelf);
    }

    [Fact]
    public void SavedLevel_IsReadBackAfterARestart_AndTheNextUpgradeBuildsOnIt()
    {
        Start("wait 1.02", "ItemsCollection OnClick_CollectionPanel", "Item6 OnClick_Upgrade", "Item6 OnClick_Upgrade");
        double production = ItemsCollection.Instance.GetItem(6).GetBaseProduction();
        // A new process would build the production list anew.
        Engine.GameMath.SetValueIntoMinionsProduceList(6, production);
        // The second Start reads the saved level 2 back from rarityLevels.dat, so card 6 shows 3/7
        // again. A third upgrade then gives 1.4 times the base and saves 3.
        Start("wait 1.02", "ItemsCollection OnClick_CollectionPanel");

        Assert.Equal("3/7", TextOf("Item6/RarityText"));
        Assert.Equal("1", TextOf("Item6/UpgradeCost"));
        Assert.Equal(Utilities.NiceCurrencyFormat(production * 1.3f, 2), TextOf("Item6/CoinsProduce"));
        Run("Item6 OnClick_Upgrade");
        Assert.Equal(production * 1.4f, Engine.GameMath.GetCoinsAmountMinionProduce(6), 6);
        Assert.Contains("[0,0,0,0,0,0,3,0", File.ReadAllText(Path.Combine(this.DataDir, "rarityLevels.dat")));
    }

    [Fact]
    public void ExperienceDrops_OnlyAfterTheTutorial_FlyToTheButtonAndAddUp()
    {
        // While the tutorial is not finished, 30 tries give no drop and so no CoinProduce sound.
        Assert.DoesNotContain("CoinProduce", Start(Enumerable.Repeat("ItemsCollection TrySpawnWExp Minion450", 30).Prepend("wait 1.02").ToArray()));

        // Seeding with 7 fixes which of the 30 tries drop. The range 1 to 29 below only asserts
        // that some tries drop and some do not.
        UnityEngine.Random.InitState(7);
        string output = Run(Enumerable.Repeat("ItemsCollection TrySpawnWExp Minion450", 30).Prepend("set TutorialManager currentStep Finished").ToArray());
        int drops = Regex.Matches(output, "sound: CoinProduce").Count;
        GameObject[] flying = Enumerable.Range(0, Find("Canvas").transform.childCount).Select(i => Find("Canvas").transform.GetChild(i).gameObject).Where(go => go.name == "WExp(Clone)").ToArray();

        Assert.InRange(drops, 1, 29);
        Assert.Equal(drops, flying.Length);
        // Minion450 lies in the band that gives 5, as the value test shows for 404 and 504, so
        // each flying drop shows 5 and the total is 10 plus 5 per drop.
        Assert.All(flying, go => Assert.Equal("5", go.GetComponentInChildren<UnityEngine.UI.Text>().text));
        Assert.Equal((10 + 5 * drops).ToString(), TextOf("WExpTotal"));
        Assert.Equal(10 + 5 * drops, PlayerPrefs.GetInt("WExp"));
        Run("wait 1.18");
        // After 1.18 seconds the first drop is near y −490, and 0.04 seconds later every clone has
        // been removed.
        Assert.InRange(flying[0].transform.position.y, -500f, -480f);
        Run("wait 0.04");
        Assert.Null(Host.Find("WExp(Clone)"));
    }

    [Fact]
    public void ExperienceValue_Rises1Every101Minions_From1To5()
    {
        Start();

        // The value goes up by 1 at 101, 202, 303 and 404, and 504 still gives 5. At 505, one past
        // the last card, it falls back to 1.
        Assert.Equal(new[] { 1, 2, 2, 3, 4, 5, 5, 1 }, new[] { 100, 101, 201, 202, 303, 404, 504, 505 }.Select(ItemsCollection.Instance.GetWExpPrefabValue));
    }

    [Fact]
    public void DetailsView_OpensForAnUnlockedCardOnly()
    {
        // Card 13 is the first locked card at the start, so its details view stays closed. Card 4
        // opens it with number 5 and sprite minion4.
        Start("wait 1.02", "ItemsCollection OnClick_CollectionPanel", "Item13 OnClick_DetailsView");
        Assert.False(Find("DetailsPanel").activeSelf);

        string output = Run("Item4 OnClick_DetailsView");
        Assert.True(Find("DetailsPanel").activeSelf);
        Assert.Equal("5", TextOf("DetailsNumber"));
        Assert.Equal("minion4", SpriteOf("DetailsWeapon"));
        Assert.Contains("sound: ButtonClick", output);
    }

    [Fact]
    public void TierSelector_HandsTheTierToTheItemCollection()
    {
        // With the item collection type saved as 2, tier 3 opens the Gold panel, and the Gold
        // scroll view of the other type stays hidden.
        Start("wait 1.02", "ItemsCollection OnClick_SelectCategory 3");

        Assert.Equal("GoldPanel", ActivePanel());
        Assert.Equal("goldActive", SpriteOf("GoldButton"));
        Assert.False(Find("GoldScrollView").activeSelf);
    }

    [Fact]
    public void TierSelector_OfTheOldType_SwitchesItsScrollViews_AndClearsTheDiscoveryMark()
    {
        // Saving 1 before Start selects the other collection type instead of letting the first run
        // pick 2.
        PlayerPrefs.SetInt("ItemsCollection", 1);
        Start("wait 1.02", "ItemsCollection OnMinionDiscovered", "wait 1.96");
        // The discovery mark is still hidden 1.96 seconds after OnMinionDiscovered and shows by
        // 2.00 seconds.
        Assert.False(Find("Exclamation").activeSelf);
        Run("wait 0.04");
        Assert.True(Find("Exclamation").activeSelf);

        // Selecting tier 4 and then tier 2 shows that each switch hides the previously shown
        // scroll view. No tier panel is shown with this collection type.
        Run("ItemsCollection OnClick_SelectCategory 4", "ItemsCollection OnClick_SelectCategory 2");
        Assert.True(Find("SilverScrollView").activeSelf);
        Assert.False(Find("NormalScrollView").activeSelf);
        Assert.False(Find("DiamondScrollView").activeSelf);
        Assert.Equal("silverActive", SpriteOf("SilverButton"));
        Assert.Equal("13/505", TextOf("UnlockedText"));
        Assert.False(Find("Exclamation").activeSelf);
        Assert.Null(ActivePanel());
    }

    [Fact]
    public void Helpers_DeleteTheSave_SetTheBalanceTo1000_AndSetTheTierBackgrounds()
    {
        Start("wait 1.02", "ItemsCollection OnClick_CollectionPanel", "Item7 OnClick_Upgrade", "ItemsCollection RemoveSave", "ItemsCollection Test_Add1000WExp", "ItemsCollection SetItemsSprites");

        Assert.False(File.Exists(Path.Combine(this.DataDir, "rarityLevels.dat")));
        // The balance is set to 1000 rather than added to 8, and it is shown as 1K.
        Assert.Equal("1K", TextOf("WExpTotal"));
        Assert.Equal(1000, PlayerPrefs.GetInt("WExp"));
        Assert.Equal("normalBackground", SpriteOf("Item0/Background"));
        Assert.Equal("diamondBackground", SpriteOf("Item249/Background"));
    }
}
