using System.Collections.Generic;
using System.Linq;
using Configuration;
using MinionsCollection;
using PickABoxMinigame;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// Builds the objects that the game's scenes would hold, named and wired as the inspector would,
/// with blank placeholder sprites.
/// </summary>
public static class Scene
{
    private static readonly string[]
        tiers = { "normal", "bronze", "silver", "gold", "diamond" };

    public static void Build()
    {
        Host.Reset();
        Transform canvas = Make("Canvas", null).transform;
        Text debugText = Add<Text>("DebugText", canvas);
        Text versionText = Add<Text>("VersionText", canvas);
        versionText.text = "v1.0 ";
        Transform collectionButton = Make("CollectionButton", canvas).transform;
        collectionButton.position = new Vector3(0f, -500f, 0f);

        GameObject config = Make("Config", null);
        Inspector.Set(config.AddComponent<Config>(), "debugText", debugText);
        config.AddComponent<ConfigHandler>();
        ABTestsManager abTestsManager = config.AddComponent<ABTestsManager>();
        Inspector.Set(abTestsManager, "debugText", debugText);
        Inspector.Set(abTestsManager, "versionText", versionText);
        abTestsManager.testCohortsCount = 3;
        abTestsManager.testCohortsWeightList = new List<int> { 50, 30, 20 };

        Make("AnalyticsManager", null).AddComponent<AnalyticsManager>();
        Make("SoundManager", null).AddComponent<SoundManager>();
        Make("TutorialManager", null).AddComponent<TutorialManager>();
        MinionsManager minionsManager = Make("MinionsManager", null).AddComponent<MinionsManager>();
        minionsManager.Sprites = Enumerable.Range(0, 505).Select(i => new Sprite("minion" + i)).ToList();
        minionsManager.LastUnlockedMinion = 12;
        foreach (int index in new[] { 3, 120, 260, 450 })
        {
            GameObject cell = Make("Cell" + index, null);
            Minion minion = Make("Minion" + index, cell.transform).AddComponent<Minion>();
            minion.Index = index;
            Inspector.Set(minion, "cell", cell);
        }

        BuildCollection(canvas, collectionButton);
        BuildClouds();

        PickABoxGame boxes = Make("Boxes", null).AddComponent<PickABoxGame>();
        Inspector.Set(boxes, "coinsText", Add<Text>("Coins", boxes.transform));
        for (int i = 1; i <= 3; i++)
        {
            Box box = Make("Box" + i, boxes.transform).AddComponent<Box>();
            box.gameObject.AddComponent<Animator>().enabled = false;
            GameObject reward = Make("Box" + i + "Reward", box.transform);
            Add<Text>("Box" + i + "RewardText", reward.transform);
            Inspector.Set(box, "rewardGameObject", reward);
        }

        GameObject welcomeBack = Make("WelcomeBack", null);
        welcomeBack.AddComponent<WelcomeBackABTestEarnings>();
        welcomeBack.AddComponent<Ads.WelcomeBack.WelcomeBackTest>();
    }

    /// <summary>
    /// The collection screen: the old type's scroll views, the item type's five tiers of 50
    /// cards, the tier buttons, the counters and the details view.
    /// </summary>
    private static void BuildCollection(Transform canvas, Transform collectionButton)
    {
        GameObject screen = Make("ItemsCollection", null);
        ItemsCollection items = screen.AddComponent<ItemsCollection>();
        MinionsCollection.MinionsCollection selector = screen.AddComponent<MinionsCollection.MinionsCollection>();
        Transform oldPanel = Make("WeaponsCollectionPanel", screen.transform).transform;
        GameObject itemsPanel = Make("ItemsCollectionPanel", screen.transform);
        itemsPanel.SetActive(false);
        Inspector.Set(items, "weaponsCollectionPanel", oldPanel.gameObject);
        Inspector.Set(items, "itemsCollectionPanel", itemsPanel);
        for (int tier = 0; tier < 5; tier++)
        {
            string name = tiers[tier];
            string title = char.ToUpper(name[0]) + name.Substring(1);
            GameObject panel = Make(title + "Panel", itemsPanel.transform);
            panel.SetActive(false);
            Inspector.Set(items, name + "Panel", panel);
            Inspector.Set(items, name + "Items", Enumerable.Range(tier * 50, 50).Select(i => Card(i, panel.transform)).ToArray());
            Inspector.Set(items, name + "Sprite", new Sprite(name + "Background"));
            GameObject scrollView = Make(title + "ScrollView", oldPanel);
            scrollView.SetActive(false);
            Inspector.Set(selector, name + "ScrollView", scrollView);
            Inspector.Set(selector, name + "BtnImg", Add<Image>(title + "Button", screen.transform));
            Inspector.Set(selector, name + "ActiveSpr", new Sprite(name + "Active"));
            Inspector.Set(selector, name + "UnactiveSpr", new Sprite(name + "Inactive"));
        }
        items.UpgradeItemGreenButton = new Sprite("greenButton");
        items.UpgradeItemGrayButton = new Sprite("grayButton");
        Inspector.Set(items, "rareSpritesList", Enumerable.Range(1, 6).Select(i => new Sprite("rarity" + i)).ToList());
        Inspector.Set(items, "rareFrameSpritesList", Enumerable.Range(1, 6).Select(i => new Sprite("rarityFrame" + i)).ToList());
        Inspector.Set(items, "wExpTotalText", Add<Text>("WExpTotal", canvas));
        Inspector.Set(items, "collectedText", Add<Text>("CollectedText", screen.transform));
        Inspector.Set(items, "canvasTransform", canvas);
        Inspector.Set(items, "collectionButtonTransform", collectionButton);
        GameObject wExp = Make("WExp", null);
        Add<Text>("Value", wExp.transform);
        Host.Prefab(wExp);
        Inspector.Set(items, "wExpPrefab", wExp);

        Inspector.Set(selector, "unlockedText", Add<Text>("UnlockedText", screen.transform));
        Image exclamationImage = Add<Image>("Exclamation", screen.transform);
        exclamationImage.sprite = new Sprite("exclamation");
        GameObject exclamation = exclamationImage.gameObject;
        exclamation.SetActive(false);
        Inspector.Set(selector, "exclamation", exclamation);

        DetailsView details = screen.AddComponent<DetailsView>();
        GameObject detailsPanel = Make("DetailsPanel", screen.transform);
        detailsPanel.SetActive(false);
        Inspector.Set(details, "panel", detailsPanel);
        Inspector.Set(details, "weapon", Add<Image>("DetailsWeapon", detailsPanel.transform));
        Inspector.Set(details, "number", Add<Text>("DetailsNumber", detailsPanel.transform));
        Inspector.Set(details, "coinsProduce", Add<Text>("DetailsProduce", detailsPanel.transform));
        Inspector.Set(details, "rarityProgress", Add<Text>("DetailsRarity", detailsPanel.transform));
        screen.AddComponent<AutoScroll>();
    }

    private static Item Card(int index, Transform panel)
    {
        Item item = Make("Item" + index, panel).AddComponent<Item>();
        item.RarityHeader = Add<Image>("RarityHeader", item.transform);
        item.Number = Add<Text>("Number", item.transform);
        item.Background = Add<Image>("Background", item.transform);
        item.Weapon = Add<Image>("Weapon", item.transform);
        item.CoinsProduce = Add<Text>("CoinsProduce", item.transform);
        item.RarityProgressSlider = Add<Image>("RaritySlider", item.transform);
        item.RarityProgressSlider.fillAmount = 0f;
        item.RarityProgressText = Add<Text>("RarityText", item.transform);
        item.UpgradeCostText = Add<Text>("UpgradeCost", item.transform);
        item.UpgradeButton = Add<Image>("UpgradeButton", item.transform);
        return item;
    }

    /// <summary>
    /// Three spawn points 6 units right of the collider tagged DespawnCloud, two cloud prefabs.
    /// </summary>
    private static void BuildClouds()
    {
        CloudsManager clouds = Make("Clouds", null).AddComponent<CloudsManager>();
        clouds.SpawnPositions = new List<Transform>();
        clouds.CloudsPrefabsLst = new List<GameObject>();
        for (int i = 1; i <= 3; i++)
        {
            Transform spawn = Make("SpawnPoint" + i, clouds.transform).transform;
            spawn.position = new Vector3(3f, i * 1.5f, 0f);
            clouds.SpawnPositions.Add(spawn);
        }
        foreach (string name in new[] { "CloudA", "CloudB" })
        {
            GameObject cloud = Make(name, null);
            cloud.AddComponent<Cloud>();
            cloud.AddComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
            Host.Prefab(cloud);
            clouds.CloudsPrefabsLst.Add(cloud);
        }
        GameObject despawn = Make("DespawnCloud", null);
        despawn.tag = "DespawnCloud";
        despawn.transform.position = new Vector3(-3f, 3f, 0f);
        despawn.AddComponent<BoxCollider2D>().size = new Vector2(1f, 10f);
    }

    private static GameObject Make(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    private static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }
}
