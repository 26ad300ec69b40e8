// Online features (issue 10), on the game server:
//   the friends screen (FriendWindow: the list, the search, the pending requests, the delete confirmation);
//   the research lab screen (ResearchLabNetworkManager, ResearchLabInitializer, its cards and the tank info);
//   on the overworld: the network (MainNetworkManager and the managers the game reaches through static instances:
//   drop tables, daily achievement log, event, Google Play), the connection check (ConnectToServer), the achievement
//   banner (AchievementPopup), the mailbox, the leaderboard (PVELB_UIController, PVELB_RankDisplay), the login calendar,
//   the event window (AchievementEventManager, AchievementEventScoreDisplay), the lifetime achievements
//   (AchievementDisplayLink) and the daily ones (AchievementsInitializer), and the announcements (AnnouncementSystem).
// The screens are templates copied on each visit and the list entries copies of prefabs: their buttons are wired
// with inspector calls that a copy keeps (InspectorClick, InspectorArgClick). The event window is copied from its
// template each time it opens, so that its Start shows the event's progress of that moment.
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ArmorBlitz.Host
{
    /// <summary>
    /// Builds the online screens and the overworld's online services as Unity object trees, filling
    /// the fields of game components that then run them. Friends and Research fill a
    /// ScreenContext's screen. Overworld adds the network managers to ctx.services first, then
    /// builds each window on ctx.canvas, with an opening button on the overworld's Menu child. The
    /// list entries come from prefabs that are built once inside Engine.AssetScope and cached in
    /// static fields, so later builds reuse the same object; one achievement prefab serves the
    /// event, lifetime and daily lists. Content such as announcements, achievement tiers, reward
    /// icons and ladder tiers is written into the game's static or component state before the
    /// windows that read it appear.
    /// </summary>
    public static class OnlineScreens
    {
        // ---- content ----

        // The announcements (AnnouncementSystem.jsonFile) and their pictures, which its content server (the game's
        // cloudfrontURL) answers here.
        public const string AnnouncementServer = "http://announcements.example/";
        /// <summary>
        /// A JSON object whose announcement array holds two entries, each with an imageID naming a
        /// picture under AnnouncementServer and a url the entry opens; Announcements parses this
        /// text into AnnouncementSystem.jsonFile.
        /// </summary>
        public static readonly TextAsset AnnouncementList = new TextAsset(
            "{\"announcement\":[" +
            "{\"imageID\":\"anzac_event.png\",\"url\":\"https://armorblitz.example/news/anzac-event\"}," +
            "{\"imageID\":\"research_lab.png\",\"url\":\"https://armorblitz.example/news/research-lab\"}]}");

        // The lifetime achievements' tiers (AchievementData: requirement, description, reward each); the player level,
        // which nothing counts, has none and is not shown.
        static void AchievementTiers()
        {
            // Each line sets one AchieveType's three tiers. CHARACTERS, for example, gets
            // requirements 5, 15 and 30, descriptions from "Collect 5 units" to "Collect 30
            // units", CURRENCY as every tier's reward and counts 500, 1000 and 2000. Each
            // requirements array is paired by index with its rewards array.
            Tiers(AchievementData.AchieveType.CHARACTERS, "Collector", new[] { 5, 15, 30 }, "Collect {0} units", "CURRENCY", new[] { 500, 1000, 2000 });
            Tiers(AchievementData.AchieveType.CONSTRUCTIONS, "Engineer", new[] { 3, 10, 25 }, "Build {0} units in the factory", "METAL", new[] { 200, 500, 1000 });
            Tiers(AchievementData.AchieveType.CURRENCY, "Financier", new[] { 5000, 20000, 100000 }, "Earn {0} currency", "CORES", new[] { 10, 20, 50 });
            Tiers(AchievementData.AchieveType.EQUIPS, "Quartermaster", new[] { 3, 10, 25 }, "Collect {0} items", "CURRENCY", new[] { 500, 1000, 2000 });
            Tiers(AchievementData.AchieveType.METAL, "Metalworker", new[] { 1000, 5000, 20000 }, "Collect {0} metal", "OIL", new[] { 300, 600, 1200 });
            Tiers(AchievementData.AchieveType.OIL, "Oil Baron", new[] { 1000, 5000, 20000 }, "Collect {0} oil", "METAL", new[] { 300, 600, 1200 });
            Tiers(AchievementData.AchieveType.TOTALBATTLES, "Veteran", new[] { 10, 50, 200 }, "Win {0} battles", "CORES", new[] { 10, 30, 100 });
            Tiers(AchievementData.AchieveType.UPGRADES, "Mechanic", new[] { 5, 20, 50 }, "Upgrade units {0} times", "CORES", new[] { 10, 20, 50 });
        }

        // The icons of the rewards that event levels and mail show by their ID (IconDictionary): resources, drop
        // tables, units and items.
        static void RewardIcons(IconDictionary icons)
        {
            // Resource and crate IDs map to the sprite of their lower-cased name, so SUPPLY_CRATE
            // looks up supply_crate.
            foreach (string id in new[] { "OIL", "METAL", "CURRENCY", "CORES", "BLUEPRINT", "SUPPLY_CRATE", "EVENT_CRATE" })
                icons.iconList.Add(new IconDictionary.IconItem { iconID = id, iconSprite = Build.Sprite(id.ToLowerInvariant()) });
            // Units are keyed by their name and use the sprite of that name plus _face; items are
            // keyed by name and reuse their own itemSprite.
            foreach (UnitData unit in Content.Units)
                icons.iconList.Add(new IconDictionary.IconItem { iconID = unit.name, iconSprite = Build.Sprite(unit.name + "_face") });
            foreach (Item item in Content.Items)
                icons.iconList.Add(new IconDictionary.IconItem { iconID = item.name, iconSprite = item.itemSprite });
        }

        /// <summary>
        /// Fills one entry of AchievementData.achievementRTD. It builds one description per tier by
        /// formatting the template with that tier's requirement, and it repeats the single rewardID
        /// once per tier.
        /// </summary>
        static void Tiers(AchievementData.AchieveType type, string title, int[] requirements, string description, string rewardID, int[] rewards)
        {
            // achievementRTD is indexed by the enum's int value, so each AchieveType passed here
            // needs an entry at that index.
            AchievementData.Achievements achievement = AchievementData.achievementRTD[(int)type];
            // An entry whose tierLevels is already above zero is returned untouched, so a second
            // run of AchievementTiers neither overwrites nor changes the tiers set by the first.
            if (achievement.tierLevels > 0)
                return;
            achievement.title = title;
            achievement.tierLevels = requirements.Length;
            achievement.requirements = requirements;
            // string.Format puts each requirement in place of {0}: with 1000 and "Collect {0}
            // metal", that tier reads "Collect 1000 metal".
            achievement.descriptions = System.Array.ConvertAll(requirements, r => string.Format(description, r));
            achievement.rewardIDs = System.Array.ConvertAll(requirements, r => rewardID);
            // The rewards array is stored as given, by reference, and it lines up with
            // requirements only by index; tierLevels comes from requirements alone.
            achievement.rewardCounts = rewards;
        }

        // ---- the friends screen ----
        public static void Friends(ScreenContext ctx)
        {
            // FriendWindow is the hub. The list, search and pending-request components each get it
            // as friendWindowAcc or friendWindow, and it gets each of them back, so the links run
            // both ways.
            GameObject screen = ctx.screen;
            FriendWindow friends = screen.AddComponent<FriendWindow>();
            Build.Text(screen, "Title", "Friends");

            // the list, shown once the server has answered (FriendWindow.Start); Refresh reads it again after a change
            GameObject listObj = Build.Node(screen, "List", false);
            FriendListWindow list = listObj.AddComponent<FriendListWindow>();
            list.friendWindowAcc = friends;
            list.friendCountDisplay = Build.Tmp(listObj, "Count");
            list.noFriendDisplay = Build.Text(listObj, "NoFriends", "No friends yet: search for a player by name.").gameObject;
            list.friendListHolder = Build.Node(listObj, "Friends");
            list.friendDisplayPrefab = FriendPrefab();
            // Build.Call wires a button to a method of the component named here. The names come
            // from nameof, so renaming page_flip_left breaks the build at this line instead of
            // silently breaking the click.
            list.leftButtonObj = Build.Call(listObj, "PreviousPage", "<", list, nameof(FriendListWindow.page_flip_left)).gameObject;
            list.rightButtonObj = Build.Call(listObj, "NextPage", ">", list, nameof(FriendListWindow.page_flip_right)).gameObject;
            friends.friendListWindow = list;
            Build.Call(screen, "RefreshButton", "Refresh", friends, nameof(FriendWindow.initialize_friend_data));

            // the search: a name typed into the field, then sent
            GameObject searchObj = Build.Node(screen, "Search");
            FriendSearchWindow search = searchObj.AddComponent<FriendSearchWindow>();
            search.friendWindowAcc = friends;
            // The name field is an unlabelled Button whose press only starts TypedText. The typed
            // name goes into the Text child named Name, which is also search.nameInput, so
            // send_friend_request reads whatever TypedText has written.
            Button field = Build.Button(searchObj, "NameField", null);
            search.nameInput = Build.Text(field.gameObject, "Name");
            TypedText typed = field.gameObject.AddComponent<TypedText>();
            typed.text = search.nameInput;
            // Each press calls begin_typing, which empties the field first, so tapping again
            // starts a new name instead of adding to the old one.
            InspectorClick.Wire(field, typed, nameof(TypedText.begin_typing));
            Build.Call(searchObj, "SendButton", "Send request", search, nameof(FriendSearchWindow.send_friend_request));
            // There is one Message popup for each answer the search can get. Each starts hidden
            // and closes itself with its own OK, so no close handler is shared between them.
            search.requestSuccessPopup = Message(searchObj, "Sent", "Friend request sent.");
            search.userNotExistPopup = Message(searchObj, "NoSuchPlayer", "No player goes by that name.");
            search.friendExistsPopup = Message(searchObj, "AlreadyFriends", "That player is already your friend.");
            search.friendUrSelfPopup = Message(searchObj, "Yourself", "That is your own name.");
            search.userMaxFriendPopup = Message(searchObj, "ListFull", "That player's friend list is full.");
            search.unknownFailurePopup = Message(searchObj, "Failed", "The request could not be sent.");
            friends.friendSearchWindow = search;

            // the requests waiting for an answer
            GameObject requestsObj = Build.Node(screen, "Requests", false);
            PendingRequestWindow pending = requestsObj.AddComponent<PendingRequestWindow>();
            pending.friendWindow = friends;
            Build.Text(requestsObj, "Title", "Friend requests");
            pending.displayHolder = Build.Node(requestsObj, "List");
            pending.pendingReqWinPrefab = RequestPrefab();
            // Close only deactivates requestsObj; nothing inside it is cleared here.
            InspectorArgClick.Wire(Build.Button(requestsObj, "CloseButton", "Close"), requestsObj, nameof(GameObject.SetActive), false);
            friends.pendingReqWindow = pending;
            Button requests = Build.Button(screen, "RequestsButton", "Requests");
            // The Requests button carries two inspector calls, wired in this order: first
            // requestsObj is activated, then PendingRequestWindow.initialize_request_window is
            // called.
            InspectorArgClick.Wire(requests, requestsObj, nameof(GameObject.SetActive), true);
            InspectorClick.Wire(requests, pending, nameof(PendingRequestWindow.initialize_request_window));
            // FriendIdentityIcon on the Requests button gets the button's "new" label as its
            // displayIcon.
            requests.gameObject.AddComponent<FriendIdentityIcon>().displayIcon = Build.Text(requests.gameObject, "New", "new").gameObject;

            // The delete popup starts hidden. Remove calls FriendWindow.confirm_friend_delete, and
            // Cancel hides the popup again through an inspector call on the popup itself.
            GameObject delete = Build.Node(screen, "DeletePopup", false);
            Build.Text(delete, "Message", "Remove this friend?");
            Build.Call(delete, "ConfirmButton", "Remove", friends, nameof(FriendWindow.confirm_friend_delete));
            InspectorArgClick.Wire(Build.Button(delete, "CancelButton", "Cancel"), delete, nameof(GameObject.SetActive), false);
            friends.friendDeletePopup = delete;
        }

        /// <summary>
        /// These cached prefabs for the friend and request entries are null until first built;
        /// after that, every call returns the same object.
        /// </summary>
        static GameObject s_Friend, s_Request;

        // a friend in the list: their name, their tank, when they last played, and the way to remove them
        static GameObject FriendPrefab()
        {
            // Returning the cached object means the prefab is built under Engine.AssetScope only
            // once, however many times the friends screen is built.
            if (s_Friend != null)
                return s_Friend;
            using (Engine.AssetScope())
            {
                // The null parent makes the prefab a root object, outside any screen; the list
                // makes copies of it.
                GameObject card = Build.Node(null, "Friend");
                FriendDisplay friend = card.AddComponent<FriendDisplay>();
                friend.userName = Build.Tmp(card, "Name");
                friend.unitName = Build.Tmp(card, "Tank");
                friend.levelDisplay = Build.Tmp(card, "Level");
                friend.unitType = Build.Image(card, "Type");
                friend.unitPortrait = Build.Image(card, "Portrait");
                friend.unitRarity = Build.Image(card, "Rarity");
                friend.tankTypeSprite = Build.Sprites("type_", 5);
                friend.raritySprite = Build.Sprites("rarity_", 5);
                GameObject lastLogin = Build.Node(card, "LastLogin");
                // The LastLogin node serves both as lastPlayedCanvas, through its TransformSlider,
                // and as loginDisplay, and it holds the dateStamp text.
                friend.lastPlayedCanvas = lastLogin.AddComponent<TransformSlider>();
                friend.loginDisplay = lastLogin;
                friend.dateStamp = Build.Tmp(lastLogin, "Time");
                // Remove targets this card's own FriendDisplay. Instantiate redirects references
                // inside a copied hierarchy, so in each copy the button starts the deletion for
                // that copy's friend.
                friend.deleteButton = Build.Call(card, "DeleteButton", "Remove", friend, nameof(FriendDisplay.initialize_delete_req));
                friend.friendSelection = Build.Button(card, "TakeButton", "Take along"); // for battles only
                // Each list-entry prefab in this class ends with a GridPlaceName carrying its own
                // prefix; here the prefix is Friend.
                card.AddComponent<GridPlaceName>().prefix = "Friend";
                s_Friend = card;
            }
            return s_Friend;
        }

        // a request from another player: their name and tank, accept or reject
        static GameObject RequestPrefab()
        {
            if (s_Request != null)
                return s_Request;
            using (Engine.AssetScope())
            {
                // Uses the same caching as FriendPrefab. The entry holds the requester's name, a
                // date and a small card of their tank.
                GameObject request = Build.Node(null, "Request");
                PendingRequestDisplay display = request.AddComponent<PendingRequestDisplay>();
                display.userName = Build.Tmp(request, "Name");
                display.dateDisplay = Build.Tmp(request, "Date");
                display.smallCardDisplay = SmallCard(request, "Tank");
                // Accept and Reject target this entry's own PendingRequestDisplay, so in each copy
                // they act on that copy's request.
                Build.Call(request, "AcceptButton", "Accept", display, nameof(PendingRequestDisplay.accept_friend_data));
                Build.Call(request, "RejectButton", "Reject", display, nameof(PendingRequestDisplay.reject_friend_data));
                request.AddComponent<GridPlaceName>().prefix = "Request";
                s_Request = request;
            }
            return s_Request;
        }

        // ---- the research lab screen ----
        public static void Research(ScreenContext ctx)
        {
            GameObject screen = ctx.screen;
            // The network manager reaches the initializer through labInitializer. Because the
            // initializer starts disabled, Unity calls neither its Start nor its Update until
            // something enables it.
            ResearchLabNetworkManager network = screen.AddComponent<ResearchLabNetworkManager>();
            ResearchLabInitializer lab = screen.AddComponent<ResearchLabInitializer>();
            lab.enabled = false; // the network manager starts it once the channel is up
            network.labInitializer = lab;

            Build.Text(screen, "Title", "Research lab");
            lab.blueprintAmount = Build.Tmp(screen, "Blueprints");
            lab.timeDisplay = Build.Add<TimeSpanDisplay>(screen, "NewTanksIn");
            lab.timeDisplay.gameObject.AddComponent<TextMeshProUGUI>();
            lab.GridHolder = Build.Node(screen, "Tanks");
            lab.CardPrefab = ResearchCardPrefab();
            // The info panel is built once per screen and stored on the lab as cardInfoPopup,
            // beside the card prefab and the grid.
            lab.cardInfoPopup = TankInfo(ctx);
        }

        static GameObject s_ResearchCard;

        // a tank on sale: its name and costs, its info and its purchase; "Researched" once bought
        static GameObject ResearchCardPrefab()
        {
            if (s_ResearchCard != null)
                return s_ResearchCard;
            using (Engine.AssetScope())
            {
                GameObject card = Build.Node(null, "ResearchCard");
                ResearchLabCardInitializer sale = card.AddComponent<ResearchLabCardInitializer>();
                sale.tierList = Build.Sprites("stars_", 5);
                sale.tankType = Build.Sprites("research_bg_", 5);
                sale.cardBackground = Build.Image(card, "Background");
                sale.cardPortrait = Build.Image(card, "Portrait");
                sale.stars = Build.Image(card, "Stars");
                sale.tankName = Build.Tmp(card, "Name");
                sale.blueprintCost = Build.Tmp(card, "BlueprintCost");
                sale.currencyCost = Build.Tmp(card, "CurrencyCost");
                // one overlay over the card and its buy button
                sale.inactiveOverlay = sale.inactiveBuyOverlay = Build.Text(card, "Researched", "Researched").gameObject;
                // Info and Research call this card's own InfoPress and BuyPress, so each copy acts
                // for the tank it shows.
                Build.Call(card, "InfoButton", "Info", sale, nameof(ResearchLabCardInitializer.InfoPress));
                Build.Call(card, "BuyButton", "Research", sale, nameof(ResearchLabCardInitializer.BuyPress));
                card.AddComponent<GridPlaceName>().prefix = "Tank";
                s_ResearchCard = card;
            }
            return s_ResearchCard;
        }

        // a tank's details at level 50, opened from its card
        static ResearchLabCardInfo TankInfo(ScreenContext ctx)
        {
            // The panel is created inactive under ctx.screen, and its Close button calls
            // ResearchLabCardInfo.Close.
            GameObject obj = Build.Node(ctx.screen, "TankInfo", false);
            ResearchLabCardInfo info = obj.AddComponent<ResearchLabCardInfo>();
            info.objectSwapper = ctx.swapper;
            info.tankName = Build.Tmp(obj, "Name");
            info.normalName = Build.Tmp(obj, "Crew");
            info.tankType = Build.Image(obj, "Type");
            info.tankRarity = Build.Image(obj, "Rarity");
            info.characterPic = Build.Image(obj, "Portrait");
            info.typeRefs = Build.Sprites("type_", 5);
            info.rarityRefs = Build.Sprites("rarity_", 5);
            info.health = Build.Tmp(obj, "Health");
            info.armor = Build.Tmp(obj, "Armor");
            info.damage = Build.Tmp(obj, "Damage");
            info.evasion = Build.Tmp(obj, "Evasion");
            info.rotation = Build.Tmp(obj, "TurnSpeed");
            info.speed = Build.Tmp(obj, "Speed");
            info.range = Build.Tmp(obj, "Range");
            info.attackSpd = Build.Tmp(obj, "AttackSpeed");
            info.critRate = Build.Tmp(obj, "CritRate");
            info.critMult = Build.Tmp(obj, "CritDamage");
            info.accuracy = Build.Tmp(obj, "Accuracy");
            info.penetration = Build.Tmp(obj, "Penetration");
            info.abilityDisplayActive = Ability(obj, "ActiveAbility");
            info.abilityDisplayPassive = Ability(obj, "PassiveAbility");
            Build.Call(obj, "CloseButton", "Close", info, nameof(ResearchLabCardInfo.Close));
            return info;
        }

        // an ability's name and description (its first and second children)
        static GameObject Ability(GameObject parent, string name)
        {
            // The node starts inactive. The order of the two Tmp calls fixes the child order named
            // in the comment above, so swapping the calls would swap name and description.
            GameObject ability = Build.Node(parent, name, false);
            Build.Tmp(ability, "Name");
            Build.Tmp(ability, "Description");
            return ability;
        }

        // ---- the overworld ----
        public static void Overworld(ScreenContext ctx)
        {
            // Transform.Find looks only at direct children, so the overworld needs a child named
            // Menu; otherwise Find returns null and reading .gameObject throws.
            GameObject services = ctx.services;
            GameObject menu = ctx.overworld.transform.Find("Menu").gameObject;

            // the network first: the managers below register their channels on it
            services.AddComponent<MainNetworkManager>();
            services.AddComponent<DropTableNetworkManager>();
            services.AddComponent<AchievementsLogNetworkManager>();
            services.AddComponent<AchievementEventNetworkManager>().eventActive = true;
            services.AddComponent<GPGAchievementManager>();
            // RewardIcons needs an IconDictionary already present on services; otherwise
            // GetComponent gives null and the first iconList.Add throws.
            RewardIcons(services.GetComponent<IconDictionary>());

            // The windows are built after the managers exist. LoginCalendar and Achievements also
            // add their own network managers to services as they go.
            ConnectionCheck(ctx.overworld);
            Banner(ctx.canvas);
            MailBox(ctx.canvas, menu);
            Leaderboard(ctx, menu);
            LoginCalendar(ctx);
            EventWindow(ctx.canvas, menu);
            Achievements(ctx, menu);
            Announcements(ctx);
        }

        // ConnectToServer: whether the game server's port answers, checked when the overworld first shows
        static void ConnectionCheck(GameObject overworld)
        {
            // The status Text sits on the same object as ConnectToServer, and both the host and
            // the port come from one parsed Uri.
            GameObject obj = Build.Node(overworld, "Connection");
            ConnectToServer check = obj.AddComponent<ConnectToServer>();
            check.connectionStatusDisplay = obj.AddComponent<Text>();
            // Uri.Port falls back to the scheme's default when the address names no port, so an
            // http address without one gives 80.
            System.Uri server = ServerAddress();
            check.ipAddress = server.Host;
            check.port = server.Port;
        }

        // the game server's address, from the setting WCFServerConnection reads
        static System.Uri ServerAddress()
        {
            // A full URL setting wins. Only when that setting is unset or empty is a loopback
            // address built, using the port setting if present and DEFAULT_SERVER_PORT otherwise.
            string url = System.Environment.GetEnvironmentVariable(WCFServerConnection.SERVER_URL_SETTING);
            if (string.IsNullOrEmpty(url))
            {
                string port = System.Environment.GetEnvironmentVariable(WCFServerConnection.SERVER_PORT_SETTING);
                // For example, with no URL and a port setting of 8080, this gives the loopback
                // address on port 8080 with a trailing slash.
                url = "http://127.0.0.1:" + (string.IsNullOrEmpty(port) ? WCFServerConnection.DEFAULT_SERVER_PORT.ToString() : port) + "/";
            }
            // A malformed URL setting makes the Uri constructor throw UriFormatException, which
            // stops ConnectionCheck and the rest of the overworld build.
            return new System.Uri(url);
        }

        // AchievementPopup: the banner that slides down with a completed mission, a new item or an event level
        static void Banner(GameObject canvas)
        {
            GameObject obj = Build.Node(canvas, "AchievementBanner");
            AchievementPopup popup = obj.AddComponent<AchievementPopup>();
            GameObject banner = Build.Node(obj, "Banner");
            // The banner starts at world y 6.5 and newPositionObject marks y 4, so a popup moves
            // it down 2.5 units over the 0.3-second slideDuration.
            banner.transform.position = new Vector3(0f, 6.5f, 0f);
            popup.bannerCanvas = banner;
            popup.newPositionObject = Build.Node(obj, "Shown");
            popup.newPositionObject.transform.position = new Vector3(0f, 4f, 0f);
            popup.slideDuration = 0.3f;
            popup.displayIcon = Build.Image(banner, "Icon");
            popup.displayTitle = Build.Tmp(banner, "Title");
            popup.displayDesc = Build.Tmp(banner, "Description");
        }

        // ---- the mailbox: gifts to collect one by one or all at once ----
        static void MailBox(GameObject canvas, GameObject menu)
        {
            // The window starts inactive; the Mail button opens it and its Close hides it again.
            GameObject window = Build.Node(canvas, "MailBox", false);
            MailBox mail = window.AddComponent<MailBox>();
            Build.Text(window, "Title", "Mailbox");
            mail.giftIcon = Build.Text(window, "Gifts", "Gifts waiting:").gameObject;
            mail.messageIcon = Build.Node(window, "Messages", false);
            mail.mailBoxWindowHolder = Build.Node(window, "Mail");
            mail.mailBoxGiftSlotObj = MailSlotPrefab();
            // Unlike the inspector wiring, this Build.Button overload takes runtime actions:
            // Collect all calls get_all_mail_box on the one MailBox.
            Build.Button(window, "CollectAllButton", "Collect all", mail.get_all_mail_box);
            Build.Button(window, "CloseButton", "Close", Build.SetActive(window, false));

            // The menu's Mail button gets two actions, the window's activation and
            // mail.initialize_mailbox.
            Button open = Build.Button(menu, "MailButton", "Mail", Build.SetActive(window, true), mail.initialize_mailbox);
            // MailBoxIconDisplay on the Mail button gets the button's "new" label as its
            // iconDisplay.
            open.gameObject.AddComponent<MailBoxIconDisplay>().iconDisplay = Build.Text(open.gameObject, "New", "new").gameObject;
        }

        static GameObject s_MailSlot;

        static GameObject MailSlotPrefab()
        {
            if (s_MailSlot != null)
                return s_MailSlot;
            using (Engine.AssetScope())
            {
                GameObject slot = Build.Node(null, "MailSlot");
                MailBoxGiftSlotObj gift = slot.AddComponent<MailBoxGiftSlotObj>();
                gift.titleText = Build.Tmp(slot, "Title");
                gift.msgText = Build.Tmp(slot, "Message");
                gift.itemIconDis = Build.Image(slot, "Gift");
                gift.itemAmount = Build.Tmp(slot, "Amount");
                gift.expDateText = Build.Tmp(slot, "Expires");
                // The five resource sprites are stored on the slot prefab itself, so every copy
                // carries them.
                gift.oilSpriteRef = Build.Sprite("oil");
                gift.metalSpriteRef = Build.Sprite("metal");
                gift.currencySpriteRef = Build.Sprite("currency");
                gift.coreSpriteRef = Build.Sprite("cores");
                gift.blueSpriteRef = Build.Sprite("blueprint");
                // Collect passes true to collect_mail_item on this slot's own MailBoxGiftSlotObj
                // through InspectorArgClick, so each copy collects its own gift.
                InspectorArgClick.Wire(Build.Button(slot, "CollectButton", "Collect"), gift, nameof(MailBoxGiftSlotObj.collect_mail_item), true);
                slot.AddComponent<GridPlaceName>().prefix = "Mail";
                s_MailSlot = slot;
            }
            return s_MailSlot;
        }

        // ---- the leaderboard: the player's ladder (the next portal, score, rank), the ranks by page, the rewards ----
        static void Leaderboard(ScreenContext ctx, GameObject menu)
        {
            GameObject window = Build.Node(ctx.canvas, "Leaderboard", false);
            PVELB_UIController board = window.AddComponent<PVELB_UIController>();
            board.sceneObjAcc = ctx.swapper;
            // its battle is the ladder's (mapName INFINITE_LADDER: CombatInitializer draws the enemies from the combat
            // screen's tank tiers at the portal's level), on the map's field (host/BattleScreens.cs), started through
            // the map's battle prep
            TileController map = ctx.overworld.GetComponentInChildren<TileController>(true);
            // combatData holds only the ladder combat, and because LadderCombat caches it, every
            // leaderboard built shares that one CombatData.
            board.combatData = new List<CombatData> { LadderCombat() };
            if (map != null)
                board.combatPrepWindow = map.combatPrepWindow;
            // The combat screen's CombatInitializer is looked up the same way, and it gets the
            // ladder's tier lists only if found; otherwise its tankTierList is left as it was.
            CombatInitializer combat = ctx.swapper.uiScreenSwapper.combatScreen.GetComponentInChildren<CombatInitializer>(true);
            if (combat != null)
                combat.tankTierList = LadderTiers();

            GameObject ladder = Build.Node(window, "Ladder");
            // windowAnimation is an array holding one slider, the ladder panel's.
            board.windowAnimation = new[] { ladder.AddComponent<TransformSlider>() };
            board.levelDisplay = Build.Tmp(ladder, "Portal");
            board.enemyBossLevel = Build.Tmp(ladder, "EnemyLevel");
            board.oilReqDisplay = Build.Tmp(ladder, "OilCost");
            board.scoreDisplay = Build.Tmp(ladder, "Score");
            board.rankDisplay = Build.Tmp(ladder, "Rank");
            board.percentileDisplay = Build.Tmp(ladder, "Percentile");
            board.remainingTimeDisplay = Build.Tmp(ladder, "TimeLeft");
            GameObject eventScore = Build.Node(ladder, "EventBadges");
            Build.Text(eventScore, "Label", "Event badges for a win:");
            board.eventScoreDisplay = Build.Tmp(eventScore, "Count");
            // Battle, reset and collect call the controller's own methods; the reset and collect
            // buttons are also kept as fields on the controller.
            Build.Button(ladder, "BattleButton", "Battle", board.start_battle);
            board.resetButton = Build.Button(ladder, "ResetButton", "Back to portal #1", board.initialize_reset);
            board.collectRewardBtn = Build.Button(ladder, "CollectRewardButton", "Collect reward", board.initialize_collect_rewards);
            // The not-enough-oil message starts hidden and hides itself again with its OK.
            board.notEnoughOilWindow = Build.Node(window, "NotEnoughOil", false);
            Build.Text(board.notEnoughOilWindow, "Message", "Not enough oil for this battle.");
            Build.Button(board.notEnoughOilWindow, "OkButton", "OK", Build.SetActive(board.notEnoughOilWindow, false));

            // the ranks and the season's rewards share a place; the switch names the other one
            Button switchButton = Build.Button(window, "SwitchButton", "Leaderboard", board.switch_window_display);
            // buttonText is the first TextMeshProUGUI under the switch button, the label that
            // switch_window_display can rewrite.
            board.buttonText = switchButton.GetComponentInChildren<TextMeshProUGUI>();
            // The Ranks panel is built inactive, while the Rewards node is built without the false
            // argument; both are kept on the controller for switching.
            board.rankWindow = Ranks(window);
            board.rewardWindow = Build.Node(window, "Rewards");
            Build.Text(board.rewardWindow, "Title", "Season rewards (cores), paid by final rank:");
            // The reward table is display text only; nothing in this class pays it out.
            Build.Text(board.rewardWindow, "Ranks", "1st: 300, 2nd-3rd: 200, 4th-10th: 100, 11th-100th: 50");
            Build.Button(window, "CloseButton", "Close", board.close_screen);

            Build.Button(menu, "LeaderboardButton", "Leaderboard", Build.SetActive(window, true));
        }

        static CombatData s_Ladder;

        // the ladder's combat and its boss's deck (its units are drawn for each battle)
        static CombatData LadderCombat()
        {
            if (s_Ladder != null)
                return s_Ladder;
            using (Engine.AssetScope())
            {
                // The boss deck is a DeckData on its own root, Ladder_Enemy. That name, read back
                // as boss.name, is both the key under which the deck is added to the deckdata
                // bundle and the combat's enemyDeckName, so the two always match.
                DeckData boss = new GameObject("Ladder_Enemy").AddComponent<DeckData>();
                (boss.generalName, boss.generalLevel) = ("G00002", 1);
                // The unit list is set to an empty list rather than left null.
                boss.modifiedDeckData = new DeckData.DeckDataRevamp { genName = "G00002", genLevel = 1, unitIDList = new List<DeckData.UnitEntry>() };
                AssetBundle.LoadFromFile("deckdata").Add(boss.name, boss.gameObject);
                // The combat is a CombatData on a root named Ladder, with chapter 1 and with the
                // map object and bundle names taken from BattleContent.
                s_Ladder = new GameObject("Ladder").AddComponent<CombatData>();
                (s_Ladder.mapName, s_Ladder.chapterNum, s_Ladder.enemyDeckName) = ("INFINITE_LADDER", 1, boss.name);
                (s_Ladder.mapObjectName, s_Ladder.mapPackageName) = (BattleContent.MapName, BattleContent.MapBundle);
            }
            return s_Ladder;
        }

        // the ladder's units by tier (1-5) and class: light, medium, heavy, tank destroyer, artillery (Content.Units has
        // one or two of each, the same in every tier)
        static List<CombatInitializer.TankTierOrg> LadderTiers()
        {
            // One loop builds five tiers, each with fresh lists holding the same six IDs, so every
            // tier draws from the same units; index 0 holds tier 1.
            List<CombatInitializer.TankTierOrg> tiers = new List<CombatInitializer.TankTierOrg>();
            for (int tier = 1; tier <= 5; tier++)
                tiers.Add(new CombatInitializer.TankTierOrg
                {
                    lightTankList = new List<string> { "T00000001", "T00000002" }, mediumTankList = new List<string> { "T00000003" },
                    heavyTankList = new List<string> { "T00000004" }, tdList = new List<string> { "T00000005" }, artyList = new List<string> { "T00000006" },
                });
            return tiers;
        }

        static GameObject s_RankSlot;

        /// <summary>
        /// Builds a new ranks panel with its page text, slot holder and page buttons on every call,
        /// while the rank-slot prefab is built only the first time and then shared.
        /// </summary>
        static GameObject Ranks(GameObject window)
        {
            GameObject obj = Build.Node(window, "Ranks", false);
            PVELB_RankDisplay ranks = obj.AddComponent<PVELB_RankDisplay>();
            ranks.pageDisplay = Build.Tmp(obj, "Page");
            ranks.slotHolder = Build.Node(obj, "Players");
            ranks.flipLeftButton = Build.Button(obj, "PreviousPage", "<", ranks.page_flip_left).gameObject;
            ranks.flipRightButton = Build.Button(obj, "NextPage", ">", ranks.page_flip_right).gameObject;

            if (s_RankSlot == null)
            {
                using (Engine.AssetScope())
                {
                    s_RankSlot = Build.Node(null, "RankSlot");
                    PVELB_RankSlot slot = s_RankSlot.AddComponent<PVELB_RankSlot>();
                    slot.rankDisplay = Build.Tmp(s_RankSlot, "Rank");
                    slot.userNameDisplay = Build.Text(s_RankSlot, "Name");
                    slot.scoreDisplay = Build.Tmp(s_RankSlot, "Score");
                    // The slot shows another player's tank on a small card whose own display is
                    // switched off.
                    slot.charDisplay = SmallCard(s_RankSlot, "Tank");
                    s_RankSlot.AddComponent<GridPlaceName>().prefix = "Rank";
                }
            }
            ranks.rankSlotPrefab = s_RankSlot;
            return obj;
        }

        // ---- the login calendar: today's reward goes to the mailbox, once a day ----
        static void LoginCalendar(ScreenContext ctx)
        {
            GameObject window = Build.Node(ctx.canvas, "LoginCalendar", false);
            GDLoginCalendarManager calendar = window.AddComponent<GDLoginCalendarManager>();
            Build.Text(window, "Title", "Daily login: today's reward is in your mailbox.");
            // There are seven day slots, named Day1 to Day7 and labelled from i + 1, stored at
            // indices 0 to 6.
            calendar.loginSlot = new GDLoginCalendarSlot[7];
            for (int i = 0; i < calendar.loginSlot.Length; i++)
            {
                GameObject day = Build.Node(window, "Day" + (i + 1));
                Build.Text(day, "Label", "Day " + (i + 1));
                GDLoginCalendarSlot slot = day.AddComponent<GDLoginCalendarSlot>();
                // The collected mark is created and then hidden, so every day starts out
                // uncollected on screen.
                slot.clearIcon = Build.Text(day, "Collected", "collected").gameObject;
                slot.clearIcon.SetActive(false);
                // Every day gets the same cached CalendarSpark prefab, whose TimedObjectDestructor
                // has a timeout of 0.5.
                slot.clearParticle = CalendarSpark();
                calendar.loginSlot[i] = slot;
            }
            Build.Button(window, "CloseButton", "Close", Build.SetActive(window, false));

            // The calendar's network manager sits on services, not on the window, and reaches the
            // display and the overworld's TileController through these fields; if no
            // TileController is found, tileController is null.
            GDLoginCalendarNetworkManager network = ctx.services.AddComponent<GDLoginCalendarNetworkManager>();
            network.calendarDisplay = calendar;
            network.tileController = ctx.overworld.GetComponentInChildren<TileController>(true);
        }

        static GameObject s_Spark;

        static GameObject CalendarSpark()
        {
            if (s_Spark != null)
                return s_Spark;
            using (Engine.AssetScope())
            {
                s_Spark = Build.Node(null, "CalendarSpark");
                s_Spark.AddComponent<TimedObjectDestructor>().timeOut = 0.5f;
            }
            return s_Spark;
        }

        // ---- the event: its badge levels, their rewards and the player's progress ----
        static void EventWindow(GameObject canvas, GameObject menu)
        {
            // The template stays inactive and is never shown itself; each press of the Event
            // button shows a fresh copy of it.
            GameObject template = Build.Node(canvas, "Event", false);
            AchievementEventManager levels = template.AddComponent<AchievementEventManager>();
            Build.Text(template, "Title", "Anzac event");
            GameObject badges = Build.Node(template, "Badges");
            // The badge count is the Text named Count under Badges, handed to
            // AchievementEventScoreDisplay as scoreDisplay.
            badges.AddComponent<AchievementEventScoreDisplay>().scoreDisplay = Build.Text(badges, "Count");
            levels.grid = Build.Node(template, "Levels");
            levels.achievementPrefab = AchievementPrefab();
            // topBoundary and botBoundary are marks placed at world y 1000 and -1000.
            levels.topBoundary = Mark(template, "Top", 1000f).transform;
            levels.botBoundary = Mark(template, "Bottom", -1000f).transform;
            // Close names the template as its target, but in a copy it targets that copy, because
            // Instantiate redirects references inside the copied hierarchy.
            InspectorArgClick.Wire(Build.Button(template, "CloseButton", "Close"), template, nameof(GameObject.SetActive), false);

            // shown is captured by the button's lambda and holds the copy now on screen, or null
            // before the first press.
            GameObject shown = null;
            Build.Button(menu, "EventButton", "Event", () =>
            {
                // The previous copy is destroyed before the next is made. Destroy takes effect at
                // the end of the frame, so both copies exist until then.
                if (shown != null)
                    Object.Destroy(shown);
                // The copy is renamed because Instantiate appends (Clone) to the name. Activating
                // it runs the copy's own Start, which reads the progress at that moment.
                shown = Object.Instantiate(template, canvas.transform);
                shown.name = template.name;
                shown.SetActive(true);
            });
        }

        // ---- achievements: the lifetime ones (in tiers) and today's missions ----
        static void Achievements(ScreenContext ctx, GameObject menu)
        {
            // The tier data goes into AchievementData before the lifetime window exists, and Tiers
            // skips any type that is already filled.
            AchievementTiers();

            GameObject window = Build.Node(ctx.canvas, "Achievements", false);
            AchievementDisplayLink lifetime = window.AddComponent<AchievementDisplayLink>();
            Build.Text(window, "Title", "Achievements");
            // The list is a node with a GridLayoutGroup, handed to AchievementDisplayLink as
            // spawnLocation.
            lifetime.spawnLocation = Build.Add<GridLayoutGroup>(window, "List");
            lifetime.achievementPrefab = AchievementPrefab();
            lifetime.oilSpriteRef = Build.Sprite("oil");
            lifetime.metalSpriteRef = Build.Sprite("metal");
            lifetime.currencySpriteRef = Build.Sprite("currency");
            lifetime.coreSpriteRef = Build.Sprite("cores");
            // These casts need Mark's node to carry a RectTransform; with a plain Transform they
            // would throw InvalidCastException.
            lifetime.topBoundary = (RectTransform)Mark(window, "Top", 1000f).transform;
            lifetime.bottomBoundary = (RectTransform)Mark(window, "Bottom", -1000f).transform;

            // Today's missions have a window of their own on the canvas, outside the Achievements
            // window, and the AchievementsNetworkManager on services holds its initializer.
            GameObject dailyObj = Build.Node(ctx.canvas, "DailyMissions", false);
            AchievementsInitializer daily = dailyObj.AddComponent<AchievementsInitializer>();
            Build.Text(dailyObj, "Title", "Today's missions");
            daily.statusText = Build.Tmp(dailyObj, "Status");
            daily.achievementGrid = Build.Node(dailyObj, "List");
            daily.achievementPrefab = AchievementPrefab();
            Build.Button(dailyObj, "CloseButton", "Close", daily.CloseAchievementWindow);
            AchievementsNetworkManager dailyNetwork = ctx.services.AddComponent<AchievementsNetworkManager>();
            dailyNetwork.achievementsInitializer = daily;

            // The daily window opens only from the Achievements window, through the network
            // manager's DisplayDailyAchievement. The menu button calls lifetime.custom_enable
            // rather than activating the window directly.
            Build.Button(window, "DailyButton", "Today's missions", dailyNetwork.DisplayDailyAchievement);
            Build.Button(window, "CloseButton", "Close", Build.SetActive(window, false));
            Build.Button(menu, "AchievementsButton", "Achievements", lifetime.custom_enable);
        }

        /// <summary>
        /// The prefab is cached as its AchievementDisplay component, not its GameObject, because
        /// all three lists take that component.
        /// </summary>
        static AchievementDisplay s_Achievement;

        // an achievement, an event level or a daily mission: title, description, progress and reward
        static AchievementDisplay AchievementPrefab()
        {
            if (s_Achievement != null)
                return s_Achievement;
            using (Engine.AssetScope())
            {
                GameObject obj = Build.Node(null, "Achievement");
                AchievementDisplay display = obj.AddComponent<AchievementDisplay>();
                display.title = Build.Tmp(obj, "Title");
                display.description = Build.Tmp(obj, "Description");
                display.icon = Build.Image(obj, "Icon");
                display.playersProgress = Build.Tmp(obj, "Progress");
                display.rewardIcon = Build.Image(obj, "Reward");
                display.rewardCount = Build.Tmp(obj, "RewardCount");
                GameObject bar = Build.Node(obj, "Bar");
                bar.AddComponent<MeshRenderer>();
                display.bar = bar.AddComponent<CustomBarModifier>();
                obj.AddComponent<GridPlaceName>().prefix = "Entry";
                s_Achievement = display;
            }
            return s_Achievement;
        }

        // ---- the announcements, shown at the start until hidden for the day ----
        static void Announcements(ScreenContext ctx)
        {
            // jsonFile is set from AnnouncementList each time the overworld is built, before the
            // AnnouncementSystem component is added.
            AnnouncementSystem.jsonFile = JSON.Parse(AnnouncementList.text);
            // The loop runs while the announcement array has an entry at i, serving each picture
            // at AnnouncementServer plus its imageID. With the two entries in AnnouncementList, it
            // serves anzac_event.png and research_lab.png and stops when i reaches 2.
            for (int i = 0; AnnouncementSystem.jsonFile["announcement"][i] != null; i++)
                WWW.Serve(AnnouncementServer + AnnouncementSystem.jsonFile["announcement"][i]["imageID"].Value, Encoding.ASCII.GetBytes("PNG"));

            GameObject window = Build.Node(ctx.canvas, "Announcements", false);
            // The CanvasGroup sits on the same object as PopupHandler, which gets a fadeTime of
            // 0.3.
            window.AddComponent<CanvasGroup>();
            PopupHandler fade = window.AddComponent<PopupHandler>();
            fade.fadeTime = 0.3f;
            Build.Text(window, "Title", "News");

            AnnouncementSystem news = ctx.services.AddComponent<AnnouncementSystem>();
            news.announcementsWindow = fade;
            news.grid = Build.Node(window, "Entries");
            news.announcementEntry = AnnouncementPrefab();
            // mapControl is null when no scene root holds a MapMovementControl.
            news.mapControl = MapControl();
            // The hide-for-today button calls toggle_checkbox, and a second listener flips the
            // checked mark, which starts hidden; the first press shows the mark and the next hides
            // it.
            GameObject check = Build.Button(window, "HideTodayButton", "Don't show again today", news.toggle_checkbox).gameObject;
            GameObject mark = Build.Text(check, "Checked", "checked").gameObject;
            mark.SetActive(false);
            check.GetComponent<Button>().onClick.AddListener(() => mark.SetActive(!mark.activeSelf));
            Build.Button(window, "CloseButton", "Close", news.deactivate_announcements);
        }

        // the map's movement control, on the scene's Map root (inactive while the scene is built)
        static MapMovementControl MapControl()
        {
            // Each root is searched including inactive objects, and the first root holding a
            // MapMovementControl wins.
            foreach (GameObject root in Engine.Roots)
            {
                MapMovementControl map = root.GetComponentInChildren<MapMovementControl>(true);
                if (map != null)
                    return map;
            }
            return null;
        }

        static GameObject s_Announcement;

        // an announcement: its picture (shown here by its name: the device prints no pictures) and its link
        static GameObject AnnouncementPrefab()
        {
            if (s_Announcement != null)
                return s_Announcement;
            using (Engine.AssetScope())
            {
                // Uses the same caching as the other prefabs; each copy pairs a RawImage picture
                // with a URLRedirector.
                GameObject entry = Build.Node(null, "Announcement");
                AnnouncementEntry announcement = entry.AddComponent<AnnouncementEntry>();
                announcement.imageRef = Build.Add<RawImage>(entry, "Picture");
                announcement.url = entry.AddComponent<URLRedirector>();
                entry.AddComponent<PictureCaption>().caption = announcement.imageRef.gameObject.AddComponent<Text>();
                entry.AddComponent<GridPlaceName>().prefix = "Entry";
                s_Announcement = entry;
            }
            return s_Announcement;
        }

        // ---- helpers ----

        // a message that stays up until its OK (kept by copies)
        static GameObject Message(GameObject parent, string name, string text)
        {
            // The popup starts inactive and hides itself again through an inspector call on its
            // own OK button.
            GameObject popup = Build.Node(parent, name, false);
            Build.Text(popup, "Message", text);
            InspectorArgClick.Wire(Build.Button(popup, "OkButton", "OK"), popup, nameof(GameObject.SetActive), false);
            return popup;
        }

        // the small unit card (Content.SmallCard) inside a prefab being built, showing another player's tank: switched
        // off in the inspector (its Update follows a tank of the player's own)
        static SmallCardDisplay SmallCard(GameObject parent, string name)
        {
            // The small card is copied into the parent, renamed from its (Clone) name, and its
            // SmallCardDisplay is disabled so that its Update does not run. The copy's root must
            // carry a SmallCardDisplay, or the next lines throw.
            GameObject card = Object.Instantiate(Content.SmallCard, parent.transform);
            card.name = name;
            SmallCardDisplay display = card.GetComponent<SmallCardDisplay>();
            display.enabled = false;
            return display;
        }

        /// <summary>
        /// Places a named node at world height y; the event and achievement windows use it for
        /// their top and bottom marks.
        /// </summary>
        static GameObject Mark(GameObject parent, string name, float y)
        {
            GameObject mark = Build.Node(parent, name);
            mark.transform.position = new Vector3(0f, y, 0f);
            return mark;
        }
    }

    // The friend search's name field: Unity's InputField, typed on the device's keyboard. Tapping the field empties it
    // and takes the keys typed next (`key b`, `key o`, `key b`): letters (lower case), digits and Space are added;
    // Return ends the typing.
    public class TypedText : MonoBehaviour
    {
        public Text text;
        /// <summary>
        /// Set by begin_typing and cleared by Return; while it is false, Update does nothing.
        /// </summary>
        bool typing;

        /// <summary>
        /// Empties the text and starts listening; calling it while already typing throws away what
        /// was typed.
        /// </summary>
        public void begin_typing()
        {
            text.text = string.Empty;
            typing = true;
        }

        /// <summary>
        /// While typing, each frame checks every letter, then the digits, then Space, then Return.
        /// Several keys pressed in one frame are added in that order: letters first, digits next,
        /// then the space.
        /// </summary>
        void Update()
        {
            if (!typing)
                return;
            // KeyCode.A to KeyCode.Z have the values of 'a' to 'z', so the cast gives the
            // lower-case letter whatever the Shift state; typing b, o, b over three frames gives
            // "bob".
            for (KeyCode key = KeyCode.A; key <= KeyCode.Z; key++)
                if (Input.GetKeyDown(key))
                    text.text += (char)key;
            // The digit is the key's offset from Alpha0: Alpha7 minus Alpha0 is 7, and '0' plus 7
            // is '7'.
            for (KeyCode key = KeyCode.Alpha0; key <= KeyCode.Alpha9; key++)
                if (Input.GetKeyDown(key))
                    text.text += (char)('0' + (key - KeyCode.Alpha0));
            if (Input.GetKeyDown(KeyCode.Space))
                text.text += " ";
            // Return stops the typing but keeps the text. Keys pressed in the same frame as Return
            // are still added, because the checks above run first.
            if (Input.GetKeyDown(KeyCode.Return))
                typing = false;
        }
    }

    // The device prints no pictures: an announcement's picture shows as its name, beside the link it opens.
    public class PictureCaption : MonoBehaviour
    {
        public Text caption;

        /// <summary>
        /// Reads the sibling AnnouncementEntry at Start, so imageRef's texture and url must be set
        /// by then or the reads throw NullReferenceException. The caption is the texture's name
        /// followed by the link in brackets.
        /// </summary>
        void Start()
        {
            AnnouncementEntry entry = GetComponent<AnnouncementEntry>();
            caption.text = entry.imageRef.texture.name + " (" + entry.url.urlLink + ")";
        }
    }
}
