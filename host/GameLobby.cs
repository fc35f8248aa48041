// The GameLobby scene, built in code: every object, component and field value that the scripts in
// src/ read, as Unity's scene file would hold them. Values are plain placeholders; the ids agree
// where the scripts join them by key. Art is blank: sprites and skeletons carry only names,
// lengths and events.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using Spine.Unity;
using UnityEngine;
using SpineAnim = Spine.Animation;

namespace GameHost
{
    /// <summary>A tappable button: the handler that NGUI's onClick would call.</summary>
    public class Button : MonoBehaviour
    {
        /// <summary>
        /// Null until a builder assigns it. Each button below gets it once: either a lambda that
        /// forwards to a menu, game or spin method, or a component's own method.
        /// </summary>
        public Action onClick;
    }

    /// <summary>
    /// Build sets the static fields menu and game before any other step runs. The Build* steps then
    /// write their objects into those two fields, so they only work when called from Build, after
    /// that assignment.
    /// </summary>
    public static class GameLobby
    {
        public const string Name = "GameLobby";

        /// <summary>
        /// The button lambdas capture this field and read it when clicked, not when built. It must
        /// therefore still hold the MenuControl by then.
        /// </summary>
        static MenuControl menu;
        static GameControl game;

        /// <summary>
        /// Parents with worldPositionStays false, so x, y, z become the local offset under the
        /// parent. A null parent leaves the object at the scene root, where that offset is its
        /// world position. The object is deactivated last, only when active is false.
        /// </summary>
        static GameObject Obj(string name, Transform parent, bool active = true, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            if (!active) go.SetActive(false);
            return go;
        }

        static UILabel Label(string name, Transform parent, string text = "", bool active = true)
        {
            UILabel label = Obj(name, parent, active).AddComponent<UILabel>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// Wires the handler through the Button component. A Collider is added only when asked, as
        /// for the free-spin button, which later switches it off.
        /// </summary>
        static GameObject Btn(string name, Transform parent, Action onClick, bool active = true, bool collider = false)
        {
            GameObject go = Obj(name, parent, active);
            go.AddComponent<Button>().onClick = onClick;
            if (collider) go.AddComponent<Collider>();
            return go;
        }

        /// <summary>
        /// Every tweener starts disabled, so it stays idle until some script enables or plays it.
        /// Callers often set its target value on the returned tweener.
        /// </summary>
        static T Tween<T>(GameObject go) where T : UITweener, new()
        {
            T t = go.AddComponent<T>();
            t.enabled = false;
            return t;
        }

        /// <summary>
        /// The skeleton data holds exactly the animations passed here. A cannon, for example, can
        /// only find "idle" and "shot".
        /// </summary>
        static SkeletonAnimation Skel(GameObject go, params SpineAnim[] animations)
        {
            SkeletonAnimation s = go.AddComponent<SkeletonAnimation>();
            s.skeletonData = new Spine.SkeletonData(animations);
            return s;
        }

        /// <summary>
        /// Each event is a (time, name) pair. The cannon's "shot" uses (0.1f, "shoot"), placing the
        /// event 0.1 s into a 0.5 s animation.
        /// </summary>
        static SpineAnim Anim(string name, float duration, params (float, string)[] events) { return new SpineAnim(name, duration, events); }

        /// <summary>
        /// Suffixes are 1-based: Many("StarMenu", t, 5) yields StarMenu1 to StarMenu5. The objects
        /// start inactive unless active is true.
        /// </summary>
        static GameObject[] Many(string name, Transform parent, int count, bool active = false)
        {
            return Enumerable.Range(0, count).Select(i => Obj(name + (i + 1), parent, active)).ToArray();
        }

        /// <summary>
        /// Builds a fresh object and returns what Engine.Prefab gives back for it. Bullet, effect
        /// and list-entry templates all come from here.
        /// </summary>
        static GameObject Prefab(string name) { return Engine.Prefab(new GameObject(name)); }

        public static void Build()
        {
            // BuildKept needs neither menu nor game, so it can run before the camera and
            // controllers exist.
            BuildKept();
            GameObject camera = Obj("Main Camera", null, true, 0, 0, -10);
            camera.tag = "MainCamera";
            Camera cam = camera.AddComponent<Camera>();
            cam.orthographicSize = 5f;
            // ProCamera2D and the zoom-to-fit component start disabled, while the shake component
            // stays enabled.
            camera.AddComponent<ProCamera2D>().enabled = false;
            camera.AddComponent<ProCamera2DShake>();
            camera.AddComponent<ProCamera2DZoomToFitTargets>().enabled = false;

            GameObject ui = Obj("UI Root", null);
            menu = Obj("MenuControl", ui.transform).AddComponent<MenuControl>();
            // GameControl sits at the scene root, outside UI Root, and receives the camera before
            // any step uses it.
            game = Obj("GameControl", null).AddComponent<GameControl>();
            game.Camera = cam;
            // The idle-menu and garage steps each fill this component's TextCoin with their coin
            // labels.
            CoinControl coin = Obj("CoinControl", ui.transform).AddComponent<CoinControl>();
            Obj("FPSDisplay", null).AddComponent<FPSDisplay>();

            BuildArena();
            BuildCars();
            BuildIdleMenu(ui.transform, coin);
            BuildGarage(ui.transform, coin);
            BuildGameplay(ui.transform);
            BuildSettings(ui.transform);
            BuildLuckySpin(ui.transform);
            BuildOnline(ui.transform);
        }

        /// <summary>DontDestroy, Music and Sound: the copies built by a reload destroy themselves.</summary>
        static void BuildKept()
        {
            GameObject root = Obj("DontDestroy", null);
            DontDestroy keep = root.AddComponent<DontDestroy>();
            GameObject loading = Obj("PanelLoading", root.transform);
            Loading load = loading.AddComponent<Loading>();
            load.anim = Skel(Obj("LoadingAnim", loading.transform), Anim("loading_screen", 8.5f), Anim("idle", 1f));
            // Starts hidden. Its lambda reads DontDestroy.dontdestroy when tapped, so that static
            // must be set by then.
            load.Taptoplay = Btn("Taptoplay", loading.transform, () => DontDestroy.dontdestroy.BtnTaptoPlay(), false);
            keep.PanelLoading = loading;
            // Mask[0] is MaskLeft and Mask[1] is MaskRight. Each has its own disabled position
            // tween.
            keep.Mask = new[] { "MaskLeft", "MaskRight" }.Select(n =>
            {
                GameObject m = Obj(n, root.transform);
                Tween<TweenPosition>(m);
                return m.AddComponent<Mask>();
            }).ToArray();
            // BanhRang holds the rotation tween itself rather than its object. The tween's target
            // is a full 360-degree turn on z.
            keep.BanhRang = Tween<TweenRotation>(Obj("BanhRang", root.transform));
            keep.BanhRang.to = new Vector3(0, 0, 360);

            GameObject music = Obj("Music", null);
            // Only the music source loops; the sound source keeps its defaults.
            music.AddComponent<AudioSource>().loop = true;
            music.AddComponent<Music>().MusicBg = new AudioClip("MusicBg");
            GameObject sound = Obj("Sound", null);
            sound.AddComponent<AudioSource>();
            sound.AddComponent<Sound>().Lapdo = new AudioClip("Lapdo");
        }

        static void BuildArena()
        {
            GameObject arena = Obj("Arena", null);
            // The ground sits 3 units below the origin and carries the Ground tag.
            GameObject ground = Obj("Ground", arena.transform, true, 0, -3);
            ground.tag = "Ground";
            ground.AddComponent<Collider2D>();
            // Side walls at x = 9 and x = -9 bound the arena left and right.
            Obj("WallPhai", arena.transform, true, 9, 0).AddComponent<Collider2D>();
            Obj("WallTrai", arena.transform, true, -9, 0).AddComponent<Collider2D>();
            Obj("BG", arena.transform, true, 0, 0, 5);
            // Two breakable walls, both active at the origin. Each also gets a collider and a
            // one-animation skeleton.
            game.Wall = Many("WallBreak", arena.transform, 2, true);
            foreach (GameObject w in game.Wall)
            {
                w.AddComponent<Collider2D>();
                Skel(w, Anim("animation", 1f));
            }
            // Two objects placed at x = -12 and x = 12. speed takes the opposite sign of x: the
            // one at -12 gets 1 and the one at 12 gets -1.
            game.maynghien = new[] { -12f, 12f }.Select((x, i) =>
            {
                GameObject m = Obj("MayNghien" + (i + 1), arena.transform, true, x, 0);
                m.tag = "MayNghien";
                m.AddComponent<Collider2D>();
                MayNghienRacControl c = m.AddComponent<MayNghienRacControl>();
                c.speed = x < 0 ? 1f : -1f;
                return c;
            }).ToArray();
            // Both smoke objects start inactive, which is Many's default.
            game.SmokeFallingDown = Many("SmokeFallingDown", arena.transform, 2);
            game.ShadowPlayer = Obj("ShadowPlayer", arena.transform, false);
            game.ShadowEnemy = Obj("ShadowEnemy", arena.transform, false);
            // The four effect templates are made once through Prefab and kept on game.
            game.exploreBullet = Prefab("ExploreBullet");
            game.exploreGattlingGun = Prefab("ExploreGattlingGun");
            game.exploreWall = Prefab("ExploreWall");
            game.EfxChuy = Prefab("EfxChuy");
            GameObject windmill = Obj("Windmill", arena.transform, true, 0, 4);
            windmill.AddComponent<Rotation>().Direction = 1f;
            // The sign is a child 1 unit above the windmill's centre and carries KeepAtRotation,
            // while its parent spins with Direction 1.
            Obj("WindmillSign", windmill.transform, true, 0, 1).AddComponent<KeepAtRotation>();
            GameObject balloon = Obj("Balloon", arena.transform, true, -6, 4);
            balloon.AddComponent<Rigidbody2D>();
            // The balloon's Rigidbody2D gets a ControlForce with an upward unit direction and
            // strength 1.
            ControlForce force = balloon.AddComponent<ControlForce>();
            force.direction = new Vector3(0, 1, 0);
            force.Force = 1f;
        }

        /// <summary>
        /// Part index i of Weapon1/Weapon2 is the garage item with IDType i: chainsaws 0-2 (effects
        /// 0-2), blades 3-4, forklift 5, cannons 6-8 (IDType 1-3).
        /// </summary>
        static readonly (Weapon.Type type, int effect)[] Parts =
        {
            (Weapon.Type.Chainsaw, 0), (Weapon.Type.Chainsaw, 1), (Weapon.Type.Chainsaw, 2),
            (Weapon.Type.Blade, 0), (Weapon.Type.Blade, 0), (Weapon.Type.Forlift, 0),
            (Weapon.Type.Canon, 1), (Weapon.Type.Canon, 2), (Weapon.Type.Canon, 3),
        };

        static void BuildCars()
        {
            // Both bullet templates and the dust template are built once and shared by all six
            // cars and their weapons and wheels.
            GameObject bulletSmall = BulletPrefab("BulletSmall", 1);
            GameObject bulletBig = BulletPrefab("BulletBig", 2);
            GameObject wheelDust = Prefab("EFXBanhxe");
            Transform cars = Obj("Cars", null).transform;
            // All player cars share one health bar, and all AI cars share another.
            UI2DSprite barPlayer = Obj("HealthBarPlayer", cars).AddComponent<UI2DSprite>();
            UI2DSprite barEnemy = Obj("HealthBarEnemy", cars).AddComponent<UI2DSprite>();
            menu.Car = Enumerable.Range(0, 3).Select(i => MakeCar("Car" + (i + 1), cars, i, true, barPlayer, bulletSmall, bulletBig, wheelDust)).ToArray();
            menu.AI = Enumerable.Range(0, 3).Select(i => MakeCar("AICar" + (i + 1), cars, i, false, barEnemy, bulletSmall, bulletBig, wheelDust)).ToArray();
            // Lists the slot colliders of the player cars only. Per car it takes the two attack
            // slots, then the two wheel slots: 3 × 4 = 12 colliders, starting with Car1.
            menu.Collider = menu.Car.SelectMany(c => c.GetComponent<Car>().SlotAtk.Concat(c.GetComponent<Car>().SlotWhell))
                .Select(s => s.GetComponent<Collider>()).ToArray();
        }

        /// <summary>
        /// HealthBullet is 1 for the small bullet and 2 for the big one. Both templates are tagged
        /// Bullet.
        /// </summary>
        static GameObject BulletPrefab(string name, int health)
        {
            GameObject b = Prefab(name);
            b.tag = "Bullet";
            b.AddComponent<Rigidbody2D>();
            b.AddComponent<Collider2D>();
            b.AddComponent<AudioSource>();
            Weapon w = b.AddComponent<Weapon>();
            w.WeaponType = Weapon.Type.Bullet;
            w.HealthBullet = health;
            return b;
        }

        static GameObject MakeCar(string name, Transform parent, int index, bool player, UI2DSprite bar, GameObject bulletSmall, GameObject bulletBig, GameObject wheelDust)
        {
            // The AI prefix keeps child names distinct between the two sets, e.g. SpineXe2 against
            // AISpineXe2.
            string p = player ? "" : "AI";
            // Every car starts inactive at y -1. Player cars sit at x 0 and AI cars at x 5.
            GameObject go = Obj(name, parent, false, player ? 0 : 5, -1);
            go.tag = "Car";
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Kinematic;
            go.AddComponent<Collider2D>();
            go.AddComponent<WheelJoint2D>();
            go.AddComponent<WheelJoint2D>();
            Car car = go.AddComponent<Car>();
            // The AI component is added to player cars too, and every wheel of the car is handed
            // this instance.
            AI ai = go.AddComponent<AI>();
            car.Audio = go.AddComponent<AudioSource>();
            car.carcrash = new AudioClip("carcrash");
            car.truck = new AudioClip("truck");
            car.Player = player;
            // IDCar is 1-based and IDComponent 0-based, so Car2 gets IDCar 2 and IDComponent 1.
            car.IDCar = index + 1;
            car.IDComponent = index;
            car.type = Car.TypeComponent.Car;
            car.HealthBar = bar;
            GameObject xe = Obj(p + "SpineXe" + (index + 1), go.transform);
            xe.AddComponent<Renderer>();
            car.SpineXe = Skel(xe, Anim("idle", 1f), Anim("burn_idle", 1f));
            // Two inactive smoke skeletons per car, named e.g. Smoke1_1 and Smoke1_2.
            car.Smoke = Enumerable.Range(0, 2).Select(i => Skel(Obj(p + "Smoke" + (index + 1) + "_" + (i + 1), go.transform, false), Anim("animation", 1f))).ToArray();
            car.EFXgiatdien = Obj(p + "EFXgiatdien" + (index + 1), go.transform, false);
            car.EFXSao = Obj(p + "EFXSao" + (index + 1), go.transform);
            // Part and PartVun each hold two inactive pieces built by CarPart.
            car.Part = Enumerable.Range(0, 2).Select(i => CarPart(p + "Part" + (index + 1) + "_" + (i + 1), go.transform)).ToArray();
            car.PartVun = Enumerable.Range(0, 2).Select(i => CarPart(p + "PartVun" + (index + 1) + "_" + (i + 1), go.transform)).ToArray();
            GameObject cat = Obj(p + "Cat" + (index + 1), go.transform, true, 0, 0.8f);
            Skel(cat, Anim("idle", 1f), Anim("idle2", 1.5f));
            car.Cat = cat.AddComponent<CatControl>();

            // Nine weapons per side, one for each Parts entry, named with a 0-based suffix.
            // Weapon1_2_6, for example, is car 2's first-side weapon built from Parts[6], a cannon
            // with IDType 1.
            car.Weapon1 = Enumerable.Range(0, 9).Select(i => MakeWeapon(p + "Weapon1_" + (index + 1) + "_" + i, go.transform, car, i, bulletSmall, bulletBig)).ToArray();
            car.Weapon2 = Enumerable.Range(0, 9).Select(i => MakeWeapon(p + "Weapon2_" + (index + 1) + "_" + i, go.transform, car, i, bulletSmall, bulletBig)).ToArray();
            // Three wheel variants per side, front at x 1.2 and back at x -1.2. MakeWheel gives
            // variant i a health of 50 + 10i.
            car.FrontWheel = Enumerable.Range(0, 3).Select(i => MakeWheel(p + "FrontWheel" + (index + 1) + "_" + i, go.transform, ai, i, 1.2f, wheelDust)).ToArray();
            car.BackWheel = Enumerable.Range(0, 3).Select(i => MakeWheel(p + "BackWheel" + (index + 1) + "_" + i, go.transform, ai, i, -1.2f, wheelDust)).ToArray();
            // Player car 1 gets slots named Slot1Weapon1 and so on, while its AI counterpart gets
            // AISlot1Weapon1.
            string slot = player ? "Slot" + (index + 1) : "AISlot" + (index + 1);
            // The Weapon1 slot sits in front at x 1.5 and Weapon2 behind at -1.5, both 0.8 up. The
            // wheel slots mirror this at 0.8 down and x ±1.2.
            car.SlotAtk = new[]
            {
                MakeSlot(slot + "Weapon1", go.transform, ChooseSlotComponent.Type.Weapon1, "CancelWeapon1", 1.5f, 0.8f),
                MakeSlot(slot + "Weapon2", go.transform, ChooseSlotComponent.Type.Weapon2, "CancelWeapon2", -1.5f, 0.8f),
            };
            car.SlotWhell = new[]
            {
                MakeSlot(slot + "Wheel1", go.transform, ChooseSlotComponent.Type.FrontWheel, "CancelWheel1", 1.2f, -0.8f),
                MakeSlot(slot + "Wheel2", go.transform, ChooseSlotComponent.Type.BackWheel, "CancelWheel2", -1.2f, -0.8f),
            };
            return go;
        }

        /// <summary>
        /// Builds an inactive physics piece. Its Dir holds three unit-grid directions: up-left,
        /// up-right and straight up.
        /// </summary>
        static CarPart CarPart(string name, Transform parent)
        {
            GameObject go = Obj(name, parent, false);
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<Collider2D>();
            CarPart part = go.AddComponent<CarPart>();
            part.Dir = new[] { new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
            return part;
        }

        static GameObject MakeWeapon(string name, Transform parent, Car car, int index, GameObject bulletSmall, GameObject bulletBig)
        {
            GameObject go = Obj(name, parent, false, 1.5f, 0.3f);
            // Parts decides type and IDType, while IDChooseWeapon keeps the raw index 0-8. Index
            // 7, for example, gives a cannon with IDType 2.
            var (type, effect) = Parts[index];
            Collider2D col = go.AddComponent<Collider2D>();
            // Only chainsaws and blades get trigger colliders. The forklift and cannons keep solid
            // ones.
            col.isTrigger = type == Weapon.Type.Chainsaw || type == Weapon.Type.Blade;
            // Only the chainsaw's sound loops.
            go.AddComponent<AudioSource>().loop = type == Weapon.Type.Chainsaw;
            Weapon w = go.AddComponent<Weapon>();
            w.WeaponType = type;
            w.IDType = effect;
            w.IDChooseWeapon = index;
            w.Parent = car;
            // The clip is named from the enum value, e.g. "ChainsawSound" or "CanonSound".
            w.AudioWeapon = new AudioClip(type + "Sound");
            // Only the forklift gets a Rotate of -1; every other type gets 0.
            w.Rotate = type == Weapon.Type.Forlift ? -1f : 0f;
            // Blades and the forklift get two sprite children. The forklift also gets a renderer
            // on itself, and only blades get a trail.
            if (type == Weapon.Type.Blade || type == Weapon.Type.Forlift)
            {
                if (type == Weapon.Type.Forlift) go.AddComponent<SpriteRenderer>();
                Obj(name + "_Sprite1", go.transform).AddComponent<SpriteRenderer>();
                Obj(name + "_Sprite2", go.transform).AddComponent<SpriteRenderer>();
                if (type == Weapon.Type.Blade) w.trailrenderer = go.AddComponent<TrailRenderer>();
            }
            else
            {
                // Chainsaws and cannons get a skeleton child instead of sprites.
                w.anim = Skel(Obj(name + "_Anim", go.transform), Anim("idle", 1f), Anim("shot", 0.5f, (0.1f, "shoot")));
            }
            // After the sprites: blades and the forklift read their sprites as children 0 and 1.
            w.EfxCuaMay = Obj(name + "_Efx", go.transform, false, 0.5f, 0);
            if (type == Weapon.Type.Canon)
            {
                // Only IDType 1 uses the small bullet, so indexes 7 and 8 (IDType 2 and 3) fire
                // the big one.
                w.PrefabBullet = effect == 1 ? bulletSmall : bulletBig;
                // Three points spaced 0.2 apart in y (0, 0.2, 0.4): Vitriban at x 1 and Vitriban2
                // at x 0.
                w.Vitriban = Enumerable.Range(0, 3).Select(i => Obj(name + "_Vitriban" + i, go.transform, true, 1f, 0.2f * i).transform).ToArray();
                w.Vitriban2 = Enumerable.Range(0, 3).Select(i => Obj(name + "_Vitriban2_" + i, go.transform, true, 0f, 0.2f * i).transform).ToArray();
            }
            return go;
        }

        static GameObject MakeWheel(string name, Transform parent, AI ai, int index, float x, GameObject dust)
        {
            GameObject go = Obj(name, parent, false, x, -1f);
            go.tag = "Wheel";
            // Every wheel variant gets a body mass of 20.
            go.AddComponent<Rigidbody2D>().mass = 20f;
            go.AddComponent<Collider2D>();
            go.AddComponent<SpriteRenderer>();
            // A disabled rotation tween targeting -360 on z, a full turn opposite in sign to
            // BanhRang's.
            Tween<TweenRotation>(go).to = new Vector3(0, 0, -360);
            WheelControl w = go.AddComponent<WheelControl>();
            w.AI = ai;
            w.ID = index;
            // ID and IDComponent both take the variant index 0-2.
            w.IDComponent = index;
            // Health comes out as 50, 60 and 70 for indexes 0, 1 and 2.
            w.Health = 50 + 10 * index;
            w.type = WheelControl.TypeComponent.Whell;
            w.EFXBanhxe = dust;
            return go;
        }

        static GameObject MakeSlot(string name, Transform parent, ChooseSlotComponent.Type type, string cancel, float x, float y)
        {
            // Slots sit at z -1, nearer the camera at z -10 than the car's other children at z 0.
            GameObject go = Obj(name, parent, true, x, y, -1);
            go.AddComponent<Collider>();
            ChooseSlotComponent slot = go.AddComponent<ChooseSlotComponent>();
            slot.type = type;
            slot.EFX = Obj(name + "EFX", go.transform, false);
            // The cancel child starts inactive 0.6 above its slot and gets a 0.5 by 0.5 collider.
            slot.CancelComponent = Obj(cancel, go.transform, false, 0, 0.6f);
            slot.CancelComponent.AddComponent<Collider>().size = new Vector3(0.5f, 0.5f, 1);
            return go;
        }

        static void BuildIdleMenu(Transform ui, CoinControl coin)
        {
            GameObject idle = Obj("PanelIdleMenu", ui);
            menu.PanelIdleMenu = idle;
            // Two position tweens and two scale tweens, each on its own child of the idle panel.
            menu.TweenPos = Enumerable.Range(0, 2).Select(i => Tween<TweenPosition>(Obj("IdleMenuTween" + (i + 1), idle.transform))).ToArray();
            menu.TweenBtnMenu = Enumerable.Range(0, 2).Select(i => Tween<TweenScale>(Obj("BtnMenuTween" + (i + 1), idle.transform))).ToArray();
            Btn("BtnGarage", idle.transform, () => menu.ShowPanelMenu());
            Btn("BtnSetting", idle.transform, () => menu.BtnSetting());
            Btn("BtnLuckySpin", idle.transform, () => LuckySpinUI.luckyspin.ShowLuckySpin());
            Btn("BtnOnline", idle.transform, () => menu.ShowTabOnline());
            Btn("BtnClearData", idle.transform, () => menu.ClearData());
            Btn("BtnCancelChooseHouse", idle.transform, () => menu.CancelChooseHouse());
            menu.ComponentTakeCoin = Enumerable.Range(0, 3).Select(i =>
            {
                GameObject h = Obj("House" + (i + 1), idle.transform);
                ComponentTakeCoin house = h.AddComponent<ComponentTakeCoin>();
                // The method group binds to this house's component at build time, unlike the
                // lambdas, which read menu when clicked.
                h.AddComponent<Button>().onClick = house.ChoosingComponent;
                house.anim = Skel(Obj("HouseAnim" + (i + 1), h.transform), Anim("idle", 1f), Anim("touch", 1.1f), Anim("touch_idle", 1f));
                house.SpriteCurrentvalue = Obj("HouseValue" + (i + 1), h.transform).AddComponent<UISprite>();
                house.LabelLevel = Label("HouseLevel" + (i + 1), h.transform, "1");
                house.LabelCurrentValuePerSec = Label("HouseValuePerSec" + (i + 1), h.transform, "0");
                // The "Coming soon" label starts hidden on every house.
                house.CommingSoon = Label("CommingSoon" + (i + 1), h.transform, "Coming soon", false).gameObject;
                // TargetValue grows with the house: 50, 100 and 150.
                house.TargetValue = 50 * (i + 1);
                return house;
            }).ToArray();
            // The second label sits directly under UI Root rather than in a panel, so hiding the
            // idle panel leaves it shown.
            coin.TextCoin = new[] { Label("LblCoinIdle", idle.transform, "0"), Label("LblCoinGarage", ui, "0") };
            menu.BGMenu = Obj("BGMenu", ui);
        }

        static void BuildGarage(Transform ui, CoinControl coin)
        {
            // The garage panel starts hidden, unlike the idle panel.
            GameObject garage = Obj("PanelMenu", ui, false);
            menu.PanelMenu = garage;
            Transform t = garage.transform;
            menu.TweenPosPanelMenu = new[] { Tween<TweenPosition>(Obj("KhungInfo", t)), Tween<TweenPosition>(Obj("KhungTab", t)) };
            menu.TweenAlpha = new[] { Tween<TweenAlpha>(Obj("GarageFade", t)) };
            Btn("BtnBackToIdleMenu", t, () => menu.BackToIdleMenu());
            Btn("BtnStartGame", t, () => menu.BtnStartGame());
            Btn("BtnNext", t, () => menu.BtnNext());
            Btn("BtnBack", t, () => menu.BtnBack());
            Btn("BtnUpgradeWeapon", t, () => menu.BtnUpgradeWeapon());
            menu.STT = Enumerable.Range(0, 3).Select(i => Obj("STT" + (i + 1), t).AddComponent<UISprite>()).ToArray();
            foreach (UISprite s in menu.STT) s.spriteName = "Vongduoi";
            menu.LabelComponentName = Label("LabelComponentName", t);
            menu.LabelDame = Label("LabelDame", t, "Damage");
            menu.LabelHealth = Label("LabelHealth", t, "Health");
            menu.LblTotalHealth = Label("LblTotalHealth", t);
            menu.LblTotalDame = Label("LblTotalDame", t);
            menu.LblTotalEnergy = Label("LblTotalEnergy", t);
            // Pairs the total-energy label with an EnergyBar object. Both colour tweens end at
            // red.
            menu.TweenEnergy = new[] { Tween<TweenColor>(menu.LblTotalEnergy.gameObject), Tween<TweenColor>(Obj("EnergyBar", t)) };
            foreach (TweenColor c in menu.TweenEnergy) c.to = Color.red;
            menu.LblLevel = Label("LblLevel", t);
            menu.LblHealth = Label("LblHealth", t);
            menu.LblDame = Label("LblDame", t);
            menu.LblEnergy = Label("LblEnergy", t);
            menu.LblPriceUnlock = Label("LblPriceUnlock", t);
            menu.IconHealth = Obj("IconHealth", t);
            menu.IconDame = Obj("IconDame", t);
            menu.IconEnergy = Obj("IconEnergy", t);
            // Five inactive stars.
            menu.Starmenu = Many("StarMenu", t, 5);
            GameObject efx = Obj("EFXUpgrade", t, false);
            Skel(efx, Anim("upgrade", 1.5f));
            menu.EFXUpgrade = efx;
            menu.ChoosingColor = new Color(1f, 0.8f, 0f);
            menu.NonChooseColor = new Color(0.5f, 0.5f, 0.5f);

            // Sits under UI Root, not inside the garage panel, and starts hidden.
            GameObject notEnough = Obj("PanelNotEnoughCoin", ui, false);
            menu.PanelNotEnoughCoin = notEnough;
            menu.KhungPanelNotEnough = Tween<TweenScale>(Obj("KhungNotEnough", notEnough.transform));
            menu.LabelCoinWatchVideo = Label("LabelCoinWatchVideo", notEnough.transform);
            Btn("BtnWatchVideoForCoin", notEnough.transform, () => menu.WatchVideoForCoin());
            Btn("BtnHidePanelNotEnough", notEnough.transform, () => menu.HidePanelNotEnough());

            // Three inactive info objects for each category.
            menu.InfoCar = Many("InfoCar", t, 3);
            menu.InfoChainSaw = Many("InfoChainSaw", t, 3);
            menu.InfoBlade = Many("InfoBlade", t, 3);
            menu.InfoWheel = Many("InfoWheel", t, 3);
            menu.InfoCanon = Many("InfoCanon", t, 3);

            string[] tabNames = { "TabCar", "TabChainsaw", "TabBlade", "TabWheel", "TabCanon" };
            // Tab ids follow tabNames order, 0 to 4. Alltab[0], the car tab, also becomes
            // menu.ChooseTabCar.
            game.Alltab = tabNames.Select((n, i) =>
            {
                GameObject tab = Obj(n, t);
                ChooseTabComponent c = tab.AddComponent<ChooseTabComponent>();
                c.id = i;
                c.Choosing = Obj(n + "Choosing", tab.transform);
                c.Choosing.AddComponent<UISprite>();
                tab.AddComponent<Button>().onClick = c.ChooseTab;
                return c;
            }).ToArray();
            menu.ChooseTabCar = game.Alltab[0];

            // C and W only shorten the car and wheel entries below.
            var C = ChooseWeapon.TypeComponent.Car;
            var W = ChooseWeapon.TypeComponent.Whell;
            // Scroll views come in the same order as tabNames. For weapons, idType equals the
            // Parts index: Saw 0 through FireSaw 2, Blade 3, BigBlade 4, Forklift 5, GatlingGun 6,
            // Cannon 7, TripleCannon 8. Cars and wheels use idType 0-2.
            menu.Scrollview = new[]
            {
                ScrollView("ScrollCar", t, (C, "Car1", 0, 0), (C, "Car2", 1, 1), (C, "Car3", 2, 2)),
                ScrollView("ScrollChainsaw", t, (ChooseWeapon.TypeComponent.Chainsaw, "Saw", 1, 0), (ChooseWeapon.TypeComponent.Chainsaw, "ElectricSaw", 2, 1), (ChooseWeapon.TypeComponent.Chainsaw, "FireSaw", 3, 2)),
                ScrollView("ScrollBlade", t, (ChooseWeapon.TypeComponent.Blade, "Blade", 1, 3), (ChooseWeapon.TypeComponent.Blade, "BigBlade", 2, 4), (ChooseWeapon.TypeComponent.Forlift, "Forklift", 3, 5)),
                ScrollView("ScrollWheel", t, (W, "Wheel", 0, 0), (W, "BigWheel", 1, 1), (W, "SpikeWheel", 2, 2)),
                ScrollView("ScrollCanon", t, (ChooseWeapon.TypeComponent.Canon, "GatlingGun", 1, 6), (ChooseWeapon.TypeComponent.Canon, "Cannon", 2, 7), (ChooseWeapon.TypeComponent.Canon, "TripleCannon", 3, 8)),
            };
        }

        static GameObject ScrollView(string name, Transform parent, params (ChooseWeapon.TypeComponent type, string item, int id, int idType)[] items)
        {
            // Each view starts hidden, with its items built under a Grid child.
            GameObject view = Obj(name, parent, false);
            Transform grid = Obj(name + "Grid", view.transform).transform;
            foreach (var it in items)
            {
                GameObject go = Obj(it.item, grid);
                Obj(it.item + "Icon", go.transform);
                Label(it.item + "Name", go.transform, it.item);
                Obj(it.item + "Choosing", go.transform);
                ChooseWeapon w = go.AddComponent<ChooseWeapon>();
                // This item's Button calls its own SelectWeapon.
                go.AddComponent<Button>().onClick = w.SelectWeapon;
                w.Type = it.type;
                w.ID = it.id;
                w.IDType = it.idType;
                w.WeaponName = it.item;
                w.Star = Enumerable.Range(0, 5).Select(i => Obj(it.item + "Star" + (i + 1), go.transform, false)).ToArray();
                // The forklift counts as a health type here even though it sits in the blade view.
                bool byHealth = it.type == ChooseWeapon.TypeComponent.Car || it.type == ChooseWeapon.TypeComponent.Whell || it.type == ChooseWeapon.TypeComponent.Forlift;
                // Damage parts carry no health: CheckValue saves health only for the health types.
                w.BasicHealth = it.type == ChooseWeapon.TypeComponent.Car ? 200 + 50 * it.idType : byHealth ? 50 + 10 * it.id : 0;
                // Saw (id 1) gets 40 and TripleCannon (id 3) gets 60. Cars, wheels and the
                // forklift get 0.
                w.BasicDame = byHealth ? 0 : 30 + 10 * it.id;
                w.IndexDame = 5;
                w.IndexHealth = 10;
                w.index1 = new[] { 10, 20 };
                w.index2 = new[] { 20, 30 };
                w.index3 = new[] { 30, 40 };
                w.index4 = new[] { 40, 50 };
                // PriceUnlock1 is 100 × (id + 1): 100 for Car1 and the basic Wheel (id 0), 400 for
                // id-3 items.
                w.PriceUnlock1 = 100 * (it.id + 1);
                w.PriceUnlock2 = 50;
                w.LevelchangeEnergy = new[] { 0, 10, 20 };
                // Cars get 10, 14 and 18, and wheels get none. Everything else gets 3 + id upward;
                // the forklift (id 3) also falls here and gets 6, 7, 8.
                w.EnergyPerLevel = it.type == ChooseWeapon.TypeComponent.Car ? new[] { 10, 14, 18 }
                    : it.type == ChooseWeapon.TypeComponent.Whell ? new[] { 0, 0, 0 } : new[] { 3 + it.id, 4 + it.id, 5 + it.id };
            }
            return view;
        }

        static void BuildGameplay(Transform ui)
        {
            GameObject gameplay = Obj("PanelGameplay", ui, false);
            menu.PanelGameplay = gameplay;
            Transform t = gameplay.transform;
            // Active inside a hidden gameplay panel, so it only shows once PanelGameplay is shown.
            menu.PanelTaptoWatch = Obj("PanelTaptoWatch", t);
            Btn("BtnTaptoWatch", menu.PanelTaptoWatch.transform, () => menu.TaptoWatch());
            Btn("BtnPause", t, () => menu.BtnPause());

            // UIIngame sits under UI Root, not inside the gameplay panel.
            GameObject ingame = Obj("UIIngame", ui, false);
            menu.UIIngame = ingame;
            menu.LblDameIngame = Label("LblDameIngame", ingame.transform);
            menu.LblHealthIngame = Label("LblHealthIngame", ingame.transform);
            // Both health labels get a scale tween to 1.3, left disabled like every tween here.
            Tween<TweenScale>(menu.LblHealthIngame.gameObject).to = new Vector3(1.3f, 1.3f, 1);
            menu.LblDameEnemy = Label("LblDameEnemy", ingame.transform);
            menu.LblHealthEnemy = Label("LblHealthEnemy", ingame.transform);
            Tween<TweenScale>(menu.LblHealthEnemy.gameObject).to = new Vector3(1.3f, 1.3f, 1);

            GameObject win = Obj("PanelWin", t, false);
            menu.PanelWin = win;
            game.LabelCoinRecieve = Label("LabelCoinRecieve", win.transform);
            Tween<TweenScale>(game.LabelCoinRecieve.gameObject);
            menu.TweenLabelWinstreak = Tween<TweenLetters>(Label("LabelWinstreakWin", win.transform).gameObject);
            menu.TweenCoinBonus = Tween<TweenScale>(Label("LabelCoinBonus", win.transform, "", false).gameObject);
            // Starts hidden and carries its own one-animation skeleton.
            GameObject x2 = Btn("BtnX2Coin", win.transform, () => game.BtnWatchVideoToX2Coin(), false);
            Skel(x2, Anim("idle", 1f));
            game.BtnX2Coin = x2;
            menu.Nutpanelwin = Obj("Nutpanelwin", win.transform, false);
            Btn("BtnHomeVictory", menu.Nutpanelwin.transform, () => menu.BtnHomeVictory());
            Btn("BtnNextIngame", menu.Nutpanelwin.transform, () => menu.BtnNextIngame());

            GameObject lose = Obj("PanelLose", t, false);
            menu.PanelLose = lose;
            // Break points at the hidden "Streak broken" label's object.
            game.Break = Label("LabelStreakBroken", lose.transform, "Streak broken", false).gameObject;
            menu.NutpanelLose = Obj("NutpanelLose", lose.transform, false);
            Btn("BtnHome", menu.NutpanelLose.transform, () => menu.BtnHome());
            Btn("BtnRevival", menu.NutpanelLose.transform, () => menu.BtnRevival());

            // In both arrays, index 0 lives on the win panel and index 1 on the lose panel.
            // LabelWinstreak[0] is the same label that TweenLabelWinstreak animates.
            game.LabelWinstreak = new[] { menu.TweenLabelWinstreak.GetComponent<UILabel>(), Label("LabelWinstreakLose", lose.transform) };
            game.LabelBestWinstreak = new[] { Label("LabelBestWinstreakWin", win.transform), Label("LabelBestWinstreakLose", lose.transform) };

            GameObject pause = Obj("PanelPause", t, false);
            menu.PanelPause = pause;
            menu.TweenKhungPause = Tween<TweenScale>(Obj("KhungPause", pause.transform));
            Btn("BtnResume", pause.transform, () => menu.BtnResume());
        }

        static void BuildSettings(Transform ui)
        {
            GameObject setting = Obj("PanelSetting", ui, false);
            menu.PanelSetting = setting;
            Transform t = setting.transform;
            // TweenKhung scales the settings frame and, like the other tweens, starts disabled.
            menu.TweenKhung = Tween<TweenScale>(Obj("KhungSetting", t));
            Btn("BtnSound", t, () => menu.BtnSound());
            Btn("BtnMusic", t, () => menu.BtnMusic());
            Btn("BtnLanguage", t, () => menu.BtnLanguage());
            Btn("BtnBackSetting", t, () => menu.BtnBackSetting());
            // The on/off images carry a label so that print shows which one is up.
            menu.ImgSoundOn = new[] { Label("ImgSoundOn", t, "Sound on").gameObject };
            menu.ImgSoundOff = new[] { Label("ImgSoundOff", t, "Sound off", false).gameObject };
            menu.ImgMusicOn = new[] { Label("ImgMusicOn", t, "Music on").gameObject };
            menu.ImgMusicOff = new[] { Label("ImgMusicOff", t, "Music off", false).gameObject };
            menu.LabelCurrentLanguage = Label("LabelCurrentLanguage", t, "English");
            menu.KhungLanguage = Obj("KhungLanguage", t, false);
            string[] languages = { "English", "Tieng Viet" };
            // Each label's ChangeLanguage gets its array index as IDLanguage (0 English, 1 Tieng
            // Viet). The label's Button calls that component's ChooseLanguage.
            for (int i = 0; i < languages.Length; i++)
            {
                UILabel label = Label("Language" + (i + 1), menu.KhungLanguage.transform, languages[i]);
                ChangeLanguage change = label.gameObject.AddComponent<ChangeLanguage>();
                change.IDLanguage = i;
                label.gameObject.AddComponent<Button>().onClick = change.ChooseLanguage;
            }
        }

        static void BuildLuckySpin(Transform ui)
        {
            // The LuckySpin root stays active while its panel starts hidden.
            GameObject root = Obj("LuckySpin", ui);
            LuckySpinUI spin = root.AddComponent<LuckySpinUI>();
            GameObject panel = Obj("PanelLuckySpin", root.transform, false);
            spin.panel = panel;
            spin.Tween = Tween<TweenPosition>(panel);
            spin.wheel = Obj("Wheel", panel.transform).transform;
            // The arrays are parallel, so slot i takes coins[i] and rates[i]. The rates add up to
            // 100.
            int[] coins = { 250, 500, 1000, 1500, 250, 500, 1000, 250 };
            float[] rates = { 20, 15, 10, 5, 20, 15, 5, 10 };
            spin.slots = coins.Select((n, i) =>
            {
                // Eight slots at 45° steps on a circle of radius 2, going clockwise from the top.
                // Slot 1 lands at (0, 2) and slot 3 at (2, 0).
                double a = i * Math.PI / 4;
                GameObject s = Obj("SpinSlot" + (i + 1), spin.wheel, true, (float)Math.Sin(a) * 2f, (float)Math.Cos(a) * 2f);
                return new SpinSlot
                {
                    sType = SLOT_TYPE.COIN, num = n, winrate = rates[i], transfrom = s.transform,
                    lightUp = Obj("SpinSlotLight" + (i + 1), s.transform, false),
                };
            }).ToArray();
            // Built with a collider that is then disabled, so the free-spin button starts with its
            // collider off.
            spin.groupFreeSpin = Btn("BtnFreeSpin", panel.transform, () => spin.StartSpin(), true, true);
            spin.groupFreeSpin.GetComponent<Collider>().enabled = false;
            Btn("BtnHideLuckySpin", panel.transform, () => spin.HideLuckySpin());
            // The prize panel starts hidden, with a disabled scale tween.
            spin.PanelTrathuong = Obj("PanelTrathuong", panel.transform, false);
            Tween<TweenScale>(spin.PanelTrathuong);
            spin.lbName = Label("LabelPrize", spin.PanelTrathuong.transform);
            spin.sprIcon = Obj("IconPrize", spin.PanelTrathuong.transform).AddComponent<UISprite>();
            Btn("BtnReward", spin.PanelTrathuong.transform, () => spin.BtnReward());
        }

        static void BuildOnline(Transform ui)
        {
            GameObject tab = Obj("TabOnline", ui, false);
            menu.TabOnline = tab;
            Transform t = tab.transform;
            menu.ConnectionStatus = Label("ConnectionStatus", t);
            Btn("BtnHideTabOnline", t, () => menu.HideTabOnline());
            // PanelQRoom starts active within the hidden tab, while the room view and room list
            // start hidden.
            menu.PanelQRoom = Obj("PanelQRoom", t);
            Btn("BtnQuickMatch", menu.PanelQRoom.transform, () => menu.QRandomRoom());
            Btn("BtnFindRoom", menu.PanelQRoom.transform, () => menu.FindRoom());
            Btn("BtnCreateRoom", menu.PanelQRoom.transform, () => menu.PhotonCreateRoom());
            menu.GridPlayer = Obj("GridPlayer", menu.PanelQRoom.transform).AddComponent<UIGrid>();
            menu.PanelShowRoom = Obj("PanelShowRoom", t, false);
            menu.LabelRoomname = Label("LabelRoomname", menu.PanelShowRoom.transform);
            menu.PanelListroom = Obj("PanelListroom", t, false);
            menu.GridRoom = Obj("GridRoom", menu.PanelListroom.transform).AddComponent<UIGrid>();

            // A room entry template with two labels. The player entry template below has one.
            menu.RoomPrefabs = Prefab("RoomListEntry");
            RoomListEntry room = menu.RoomPrefabs.AddComponent<RoomListEntry>();
            room.RoomNameText = Label("RoomNameText", menu.RoomPrefabs.transform);
            room.RoomPlayersText = Label("RoomPlayersText", menu.RoomPrefabs.transform);
            menu.PlayerPrefabs = Prefab("PlayerListEntry");
            menu.PlayerPrefabs.AddComponent<PlayerListEntry>().PlayerNameText = Label("PlayerNameText", menu.PlayerPrefabs.transform);
        }
    }
}
