/*
 * Plays the host engine for the game's scripts. Each object is made inactive, given its components
 * and the fields a scene would hold, and only switched on in the loop near the end, so every Awake
 * and OnEnable already sees its fields set. Objects made with in_scene false stay inactive and
 * serve as a prefab or a pool. The frame loop then ticks every active object's scripts, and the
 * ramps are set off once a second has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

// The start: does Unity's part for the game's scripts. It builds the scene's objects with the
// values a scene would give them, runs three seconds of frames and prints what the scripts log.
List<GameObject> scene = new List<GameObject>();
// The object starts inactive because AddComponent wakes a component at once on an active object.
// Scene objects are gathered here so they can all be switched on together later.
GameObject Make (string name, bool in_scene = true)
{
	GameObject go = new GameObject(name);
	go.SetActive(false);
	if (in_scene)
		scene.Add(go);
	return go;
}
T Add<T> (string name) where T : Component, new() { return Make(name).AddComponent<T>(); }
DonateItem Donate (string id)
{
	DonateItem d = Add<DonateItem>(id);
	d.id = id;
	d.price = Add<TextMesh>(id + " price");
	return d;
}

// What the app store answers.
UnityPurchasing.prices[Purchaser.donate_pack_1] = new ProductMetadata { localizedTitle = "1000 coins", localizedPriceString = "$0.99", localizedPrice = 0.99m, isoCurrencyCode = "USD" };
// The stub builder looks a price up when a product is added, so these entries must be set before
// that happens. An id with no entry gets empty metadata.
UnityPurchasing.prices[Purchaser.donate_pack_3] = new ProductMetadata { localizedTitle = "Coins doubler", localizedPriceString = "149 RUB", localizedPrice = 149, isoCurrencyCode = "RUB" };

Add<Main>("Main").cars = new[] { Make("Car 1"), Make("Car 2"), Make("Car 3") };
Add<BridgePHP>("BridgePHP");
Add<AudioSource>("Sound").gameObject.AddComponent<SoundScript>();

Menu menu = Add<Menu>("Menu");
menu.multiplayer_create_butt = Make("Create");
menu.multiplayer_connect_butt = Make("Connect");
menu.multiplayer_disconnect_but = Make("Disconnect");
menu.multiplayer_screen_1 = Make("Multiplayer");
menu.multiplayer_screen_levels = Make("Multiplayer levels");
// With these entries, Achievement.GetCount gives 12 for zombies, 3 for birds and 0 for any id not
// listed. Only the first one is marked done.
menu.achievements = new[] { new Achievement { id = AchivType.KILL_MANY_ZOMBIE_SIMPLE, count = 12, status = true }, new Achievement { id = AchivType.KILL_MANY_BIRDS, count = 3 } };
menu.donate_items = new[] { Donate(Purchaser.donate_pack_1), Donate(Purchaser.donate_pack_3) };
menu.shop_items = new ShopItem[0];
menu.decals_items = new ShopItem[0];

MyNetworkManager net = Add<MyNetworkManager>("NetworkManager");
net.broadcast_address = "127.0.0.1";
// The prefab stays inactive. The network manager makes a copy of it for each player, so the
// prefab's own script never wakes.
net.playerPrefab = Make("Player", false);
net.playerPrefab.AddComponent<MyNetworkCarController>();
Add<MyNotifications>("Notifications");
Add<Purchaser>("Purchaser");
Add<SteamManager>("Steam").gameObject.AddComponent<SteamStatsAndAchievements>();

// The ramps, a bat, a price label, and an explosion in the car's pool.
GameObject explosion = Make("Explosion", false);
SpriteSheetAnimation sheet = explosion.AddComponent<SpriteSheetAnimation>();
sheet.rend = explosion.AddComponent<Renderer>();
sheet.trans = explosion.transform;
// The pool holds one object. An explosion asked for while this one is still active finds no free
// object and only logs an error.
Add<CarController>("Car").pull_expl_plus_big = new[] { explosion };

Tramplin tramplin = Add<Tramplin>("Tramplin");
tramplin.plane = Add<Rigidbody>("Plane");
tramplin.for_destroy = new[] { Add<Rigidbody>("Stick") };
// Kinematic bodies ignore forces, so both stay put until isKinematic is cleared.
tramplin.plane.isKinematic = tramplin.for_destroy[0].isKinematic = true;
// This is switched off before the wake-up below. Its Awake still runs, but its delay timer does
// not count until it is enabled.
tramplin.palki_destructor = Add<objDestructor>("Sticks");
tramplin.for_activate = Make("Broken tramplin", false);

TramplinBarrel barrel = Add<TramplinBarrel>("Barrel");
barrel.plane = Add<Transform>("Barrel plane");
// This is 300 degrees about x. eulerAngles reads it back as (300, 0, 0), because the -60 from the
// arcsine is wrapped into the range 0 to 360.
barrel.plane.localRotation = Quaternion.Euler(300, 0, 0);
barrel.is_anim = true;

TramplinCircle circle = Add<TramplinCircle>("Circle");
circle.platfrom_rotate = Add<Transform>("Circle platform");
circle.objects_for_destroy = new[] { Make("Circle wall") };
circle.expl_point = Add<Transform>("Circle explosion");

TramplinJumper jumper = Add<TramplinJumper>("Jumper");
jumper.platform = Make("Jumper platform");
jumper.bombs = new[] { Make("Bomb") };

TheBat bat = Add<TheBat>("Bat");
bat.trans = bat.transform;
TheBatOnVisible bat_on_visible = bat.gameObject.AddComponent<TheBatOnVisible>();
// One Animator is shared, so a state set through either script is seen by both.
bat.anim = bat_on_visible.anim = bat.gameObject.AddComponent<Animator>();
bat_on_visible.col = bat.gameObject.AddComponent<BoxCollider>();
Renderer bat_renderer = bat.gameObject.AddComponent<Renderer>();

TextMesh label = Add<TextMesh>("Label");
label.text = "1000";
// The stub renderer gives this label bounds 0.4 wide: four characters at 0.1 each.
label.gameObject.AddComponent<Renderer>();
TextCentering centering = label.gameObject.AddComponent<TextCentering>();
centering.icon = Add<Transform>("Coin icon");
centering.icon_offset = 0.1f;
TextScaler scaler = label.gameObject.AddComponent<TextScaler>();
scaler.bg_for_scale = Add<Transform>("Label background");
scaler.scale_multiplier = 0.2f;

// Scene objects wake up; some start switched off, as the scene leaves them.
tramplin.palki_destructor.enabled = circle.enabled = false;
foreach (GameObject go in scene)
	go.SetActive(true);
// This is sent after the wake-up, so OnBecameVisible reaches components that have already had
// Awake.
bat_renderer.BecomeVisible();
// The multiplayer screen listens for an opponent's announcement.
net.StartReceivingIP();

for (int frame = 0; frame < 90; frame++)
{
	// After a second the car runs over the ramps.
	if (frame == 30)
	{
		// This runs after 30 frames, when Time.time is about 1.
		tramplin.StartCrush();
		circle.Activate();
		jumper.Activate();
	}
	Engine.Frame(1 / 30f);
}
