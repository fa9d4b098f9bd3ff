/*
 * Registers with Engine a layout action for each scene name and a builder for the "Music Player"
 * prefab; nothing is built here, because Engine runs a layout only when its scene loads. Make
 * places an object that may be parented, scaled and given a sprite, and Box adds a layer, a tag
 * and a 2D collider to it. Each menu layout makes its script object and fills its public fields.
 * Level wires up a camera, a player with probes and particle systems, and the solids, traps and
 * tagged pieces that MainCam and Player receive through their fields.
 */
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The scenes and the prefab, laid out with only what the scripts' fields, tags and look-ups
    /// need. Sprites are blank placeholders known by name.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Solid geometry goes on layer 8, and Player gets it as the mask 1 &lt;&lt; 8 = 256. The
        /// player, spikes, boost and checkpoint stay on layer 0.
        /// </summary>
        const int wall_layer = 8;

        public static void Register()
        {
            Engine.AddScene("PreLoad", () => new GameObject("PreLoad").AddComponent<PreLoad>());
            Engine.AddScene("MainMenu", () => new GameObject("MainMenu").AddComponent<MainMenu>().main_font = Skin());
            Engine.AddScene("Settings", Settings);
            Engine.AddScene("Controls", Controls);
            Engine.AddScene("Credits", Credits);
            Engine.AddScene("LevelSelect", LevelSelect);
            // The names run from "1-1" to "4-10". All 40 share the Level layout, so every one of
            // them builds the same scene.
            for (int zone = 1; zone <= 4; zone++)
            {
                for (int level = 1; level <= 10; level++)
                {
                    Engine.AddScene(zone + "-" + level, Level);
                }
            }
            Engine.AddPrefab("Music Player", () =>
            {
                // The prefab carries the tag "Music Player" and its own AudioSource, which is put
                // into MusicPlayer's audio_source field.
                GameObject go = new GameObject("Music Player") { tag = "Music Player" };
                go.AddComponent<MusicPlayer>().audio_source = go.AddComponent<AudioSource>();
                return go;
            });
        }

        static GUISkin Skin()
        {
            // The as cast gives null for any object that is not a GUISkin, so main_font can end up
            // null.
            return Resources.Load("Other/MainFont") as GUISkin;
        }

        /// <summary>
        /// An object at x, y (local to the parent, if any) with that scale, and a sprite if named.
        /// </summary>
        static GameObject Make(string name, float x, float y, float sx = 1, float sy = 1, GameObject parent = null, string sprite = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // Parenting comes before localPosition so that x and y are measured in the
                // parent's space.
                go.transform.parent = parent.transform;
            }
            go.transform.localPosition = new Vector3(x, y, 0);
            // The z scale stays 1, since only the plane matters.
            go.transform.localScale = new Vector3(sx, sy, 1);
            if (sprite != null)
            {
                go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = sprite };
            }
            return go;
        }

        /// <summary>
        /// A box collider on its own layer, solid or trigger, with a tag if given.
        /// </summary>
        static GameObject Box(GameObject go, int layer, bool trigger = false, string tag = "Untagged")
        {
            go.layer = layer;
            go.tag = tag;
            go.AddComponent<BoxCollider2D>().isTrigger = trigger;
            return go;
        }

        static AudioSource Click()
        {
            return new GameObject("menu_click_sound").AddComponent<AudioSource>();
        }

        static void Settings()
        {
            Settings s = new GameObject("Settings").AddComponent<Settings>();
            s.main_font = Skin();
            s.border_2d = new Texture2D(180, 26) { name = "border" };
            s.box_border_2d = new Texture2D(24, 26) { name = "box_border" };
        }

        static void Controls()
        {
            Controls c = new GameObject("Controls").AddComponent<Controls>();
            c.main_font = Skin();
            c.menu_click_sound = Click();
            // The sign starts with the keyboard sprite. GamepadSprite holds the sign's own
            // renderer and a separate gamepad sprite.
            GameObject sign = Make("Sign", 0, 0, 4, 3, sprite: "keyboard");
            GamepadSprite g = sign.AddComponent<GamepadSprite>();
            g.sr = sign.GetComponent<SpriteRenderer>();
            g.gamepad_sprite = new Sprite { name = "gamepad" };
        }

        static void Credits()
        {
            Credits c = new GameObject("Credits").AddComponent<Credits>();
            c.main_font = Skin();
            c.menu_click_sound = Click();
        }

        static void LevelSelect()
        {
            LevelSelect ls = new GameObject("LevelSelect").AddComponent<LevelSelect>();
            ls.main_font = Skin();
            // Both arrays have four entries, as many as the zones registered above, and colors_2
            // holds darker shades of the hues in colors_1.
            ls.colors_1 = new[] { new Color(1, 0.6f, 0, 1), new Color(0.3f, 0.8f, 1, 1), new Color(0.6f, 1, 0.3f, 1), new Color(1, 0.3f, 0.6f, 1) };
            ls.colors_2 = new[] { new Color(0.3f, 0.15f, 0, 1), new Color(0, 0.2f, 0.3f, 1), new Color(0.1f, 0.3f, 0, 1), new Color(0.3f, 0, 0.15f, 1) };
            ls.background = Make("Background", 0, 0, 20, 12, sprite: "square");
            ls.boxes = new GameObject[10];
            for (int i = 0; i < 10; i++)
            {
                // The boxes sit 1.5 apart from x -6.75: box 1 is at -6.75 and box 10 at -6.75 + 9
                // × 1.5 = 6.75, so the row is centred on 0.
                ls.boxes[i] = Make("Box " + (i + 1), -6.75f + i * 1.5f, 0, 1.2f, 1.2f, sprite: "box");
                // Each mark is a child of its box, so at local 0, 0 it sits on the box's centre,
                // and its world scale is 0.5 × 1.2 = 0.6.
                Make("Mark " + (i + 1), 0, 0, 0.5f, 0.5f, ls.boxes[i], "mark");
            }
        }

        /// <summary>
        /// One small level, the same for every "zone-level" name, within bounds wider than the view.
        /// Left of the start: a realm 1 ledge overhead and the death block at the floor's end. Right
        /// of it: a realm 2 block, a boost upward, a moving platform, a turning sprite and the
        /// checkpoint at the foot of the wall.
        /// </summary>
        static void Level()
        {
            GameObject pivot = Make("Camera Pivot", 0, 0);
            GameObject cam_go = Make("Main Camera", 0, 0, parent: pivot);
            cam_go.tag = "MainCamera";
            // The camera hangs under the pivot at local z -10, so its world x and y follow the
            // pivot.
            cam_go.transform.localPosition = new Vector3(0, 0, -10);
            cam_go.AddComponent<Camera>().orthographicSize = 5;
            MainCam cam = cam_go.AddComponent<MainCam>();
            cam.pivot_transform = pivot.transform;
            cam.player_color = new Color(1, 0.6f, 0, 1);
            cam.background_color = new Color(0.1f, 0.1f, 0.15f, 1);
            cam.solid_color = new Color(0.85f, 0.85f, 0.9f, 1);
            cam.active_color = new Color(1, 1, 1, 1);
            cam.trap_color = new Color(1, 0.2f, 0.2f, 1);

            // The wipe cover hangs 25 units right of its pivot, so it covers the view at a scale
            // of 5 and slides away as the scale goes to 0.
            cam.foreground_go = Make("Wipe", -25, 0, 5, 1, cam_go);
            // Under the Wipe's scale of 5, the cover's local x of 5 becomes 25 and cancels the
            // Wipe's -25, which centres the cover on the camera. Its width of 4 becomes 20,
            // matching the 20-unit Pause Cover and Background.
            cam.foreground_sprite = Make("Wipe Cover", 5, 0, 4, 12, cam.foreground_go, "square").GetComponent<SpriteRenderer>();
            cam.foreground_2_sprite = Make("Pause Cover", 0, 0, 20, 12, cam_go, "square").GetComponent<SpriteRenderer>();
            // The pause cover starts hidden.
            cam.foreground_2_sprite.enabled = false;
            cam.background_sprite = Make("Background", 0, 0, 20, 12, cam_go, "square").GetComponent<SpriteRenderer>();

            // These bounds span x from -10 to 31 and y from -5 to 35, the same extent as the
            // Floor's width and the Wall's height.
            cam.min_x_transform = Make("Min X", -10, 0).transform;
            cam.max_x_transform = Make("Max X", 31, 0).transform;
            cam.min_y_transform = Make("Min Y", 0, -5).transform;
            cam.max_y_transform = Make("Max Y", 0, 35).transform;

            // The Floor is centred at y -9 with height 10, so its top is at -4. The 1 × 1 player
            // centred at -3.5 therefore starts with its bottom resting on it.
            GameObject player_go = Box(Make("Player", 0, -3.5f), 0);
            Player player = player_go.AddComponent<Player>();
            player.rigidbody_2d = player_go.AddComponent<Rigidbody2D>();
            player.wall_layer = 1 << wall_layer;
            player.sprite_go = Make("Player Sprite", 0, 0, 1, 1, player_go, "square");
            // Each probe pair lies 0.05 outside one side of the 1 × 1 body, whose edge is at 0.5,
            // and 0.05 in from the corners. For example, the grounded pair runs from x -0.45 to
            // 0.45 at y -0.55, just below the feet.
            player.headed_start = Probe(player_go, -0.45f, 0.55f);
            player.headed_end = Probe(player_go, 0.45f, 0.55f);
            player.grounded_start = Probe(player_go, -0.45f, -0.55f);
            player.grounded_end = Probe(player_go, 0.45f, -0.55f);
            player.left_wall_start = Probe(player_go, -0.55f, 0.45f);
            player.left_wall_end = Probe(player_go, -0.55f, -0.45f);
            player.right_wall_start = Probe(player_go, 0.55f, 0.45f);
            player.right_wall_end = Probe(player_go, 0.55f, -0.45f);
            // Each particle system goes into both a Player field and a MainCam field, so both
            // scripts hold the same instance.
            cam.player_run_ps = player.run_ps = Particles("Run Particles", player_go);
            cam.player_ground_ps = player.grounded_ps = Particles("Ground Particles", player_go);
            cam.player_head_ps = player.headed_ps = Particles("Head Particles", player_go);
            cam.player_left_ps = player.left_ps = Particles("Left Particles", player_go);
            cam.player_right_ps = player.right_ps = Particles("Right Particles", player_go);
            // Only the death particles get a sprite, and they start inactive.
            cam.player_death_ps = Particles("Death Particles", player_go, "particles");
            player.death_particles_go = cam.player_death_ps.gameObject;
            player.death_particles_go.SetActive(false);
            cam.player_script = player;
            cam.player_transform = player_go.transform;
            cam.player_sprite = player.sprite_go.GetComponent<SpriteRenderer>();

            cam.solids_go = Make("Solids", 0, 0);
            // The Floor spans 10.5 ± 20.5, that is x -10 to 31. The Wall covers x 30 to 31 and y
            // -5 to 35, and it stands on the Floor.
            Box(Make("Floor", 10.5f, -9, 41, 10, cam.solids_go, "square"), wall_layer);
            Box(Make("Wall", 30.5f, 15, 1, 40, cam.solids_go, "square"), wall_layer);
            cam.traps_go = Make("Traps", 0, 0);
            // The spikes fill x -10 to -9 and y -4 to -3.5, sitting on the Floor's top at its left
            // end. They are a solid box on layer 0, not a trigger.
            Box(Make("Spikes", -9.5f, -3.75f, 1, 0.5f, cam.traps_go, "spikes"), 0).AddComponent<Death>();

            // The ledge and the block are on the wall layer but outside Solids, and only their
            // tags, "1" and "2", set them apart.
            Box(Make("Ledge", -4, -1.5f, 2, 1, sprite: "square"), wall_layer, false, "1");
            Box(Make("Block", 4, -3.5f, 1, 1, sprite: "square"), wall_layer, false, "2");
            // The boost is a trigger on layer 0, so the player passes through it rather than
            // standing on it.
            GameObject boost = Box(Make("Boost", 7, -2.5f, 2, 3, sprite: "boost"), 0, true, "1");
            boost.GetComponent<SpriteRenderer>().color = new Color(0.3f, 0.8f, 1, 1);
            boost.AddComponent<Boost>().boost_2d = new Vector2(0, 1);

            MoveUpDown platform = Box(Make("Platform", 16, 0, 3, 0.5f, sprite: "square"), wall_layer).AddComponent<MoveUpDown>();
            platform.offset_2d = new Vector2(0, 3);
            platform.speed = 1;
            platform.offset = 0.25f;
            Make("Spinner", 21, 2, 1, 1, sprite: "spinner").AddComponent<RotateSprite>().rpm = 10;

            // The checkpoint's bottom is at -3.75, just above the Floor's top at -4, and it sits a
            // unit left of the Wall's face at x 30.
            GameObject finish = Box(Make("Checkpoint", 29, -3.5f, 0.5f, 0.5f, sprite: "finish"), 0, true, "Checkpoint");
            cam.finish_sprite = finish.GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Each probe is a kinematic body parented to the player, so it moves with the player.
        /// </summary>
        static Rigidbody2D Probe(GameObject player, float x, float y)
        {
            Rigidbody2D body = Make("Probe", x, y, 1, 1, player).AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            return body;
        }

        static ParticleSystem Particles(string name, GameObject player, string sprite = null)
        {
            return Make(name, 0, 0, 1, 1, player, sprite).AddComponent<ParticleSystem>();
        }
    }
}
