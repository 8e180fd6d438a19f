// One run of the game in the engine stand-in: scene "GameMain" built as the engine would, then commands, one a line.
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class Session
    {
        public const string Help = "commands: tap NAME | toggle NAME | type NAME TEXT | swap X1 Y1 X2 Y2 | touch X Y | doubletap | frames N | show | quit";

        /// <summary>The engine's random seed, so that a run given the same input plays the same.</summary>
        public int Seed = 1;

        /// <summary>Frames run after the start, enough for the splash to hand over to the game.</summary>
        public int StartFrames = 300;

        /// <summary>Frames run after a tap, and at most after a swap while the board settles.</summary>
        public int TapFrames = 90;
        public int SwapFrames = 900;

        private readonly TextWriter _out;

        public Session(TextWriter output)
        {
            _out = output;
        }

        public void Start()
        {
            UnityEngine.Random.InitState(Seed);
            EngineHost.SceneBuilder = BuildScene;
            SceneManager.LoadScene("GameMain");
            EngineHost.RunFrames(StartFrames);
        }

        /// <summary>Runs one command; false when the session ends.</summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "quit":
                    EngineHost.Quit();
                    return false;
                case "frames":
                    EngineHost.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                    break;
                case "tap":
                    string name = line.Trim().Substring(4).Trim();
                    if (!(Seen(GameObject.Find(name)?.transform) && EngineHost.Tap(name)) && !TapNth(name) && !TouchWorld(name)) _out.WriteLine("no button or world object on screen to tap: " + name);
                    EngineHost.RunFrames(TapFrames);
                    break;
                case "toggle":
                    // A toggle pressed: its value turns over and its onValueChanged runs.
                    Toggle toggle = GameObject.Find(line.Trim().Substring(6).Trim())?.GetComponent<Toggle>();
                    if (toggle == null || !toggle.interactable) _out.WriteLine("no toggle to press: " + line.Trim().Substring(6).Trim());
                    else toggle.isOn = !toggle.isOn;
                    EngineHost.RunFrames(TapFrames);
                    break;
                case "type":
                    // Text typed into an input field, replacing what it held.
                    InputField field = words.Length > 1 ? GameObject.Find(words[1])?.GetComponent<InputField>() : null;
                    if (field == null || !field.interactable || field.readOnly) _out.WriteLine("no input field to type in: " + (words.Length > 1 ? words[1] : ""));
                    else field.text = words.Length > 2 ? line.Trim().Substring(line.Trim().IndexOf(words[1]) + words[1].Length).Trim() : "";
                    break;
                case "swap":
                    if (words.Length != 5 || !Swap(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]), int.Parse(words[4])))
                        _out.WriteLine("no board to swap on");
                    break;
                case "touch":
                    if (words.Length != 3 || !Touch(int.Parse(words[1]), int.Parse(words[2])))
                        _out.WriteLine("no board to touch");
                    break;
                case "doubletap":
                    // Two taps in quick succession at the middle of the screen.
                    Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
                    for (int i = 0; i < 2; i++)
                    {
                        EngineHost.Touch(TouchPhase.Began, middle);
                        EngineHost.RunFrames(1);
                        EngineHost.Touch(TouchPhase.Ended, middle);
                        EngineHost.RunFrames(1);
                    }
                    EngineHost.RunFrames(TapFrames);
                    break;
                case "show":
                    _out.Write(Show());
                    break;
                default:
                    _out.WriteLine(Help);
                    break;
            }
            return true;
        }

        /// <summary>
        /// A finger put down on the first tile and moved to the second, at their screen positions, then lifted; frames
        /// run until the board awaits a move again.
        /// </summary>
        public bool Swap(int x1, int y1, int x2, int y2)
        {
            BoardModel board = BoardUtil.BoardModel;
            if (board == null || BoardUtil.BoardCamera == null || !BoardUtil.BoardCamera.gameObject.activeInHierarchy) return false;
            Vector3 from = BoardUtil.TileCoordToScreenCoord(x1, y1), to = BoardUtil.TileCoordToScreenCoord(x2, y2);
            EngineHost.Touch(TouchPhase.Began, from);
            EngineHost.RunFrames(1);
            EngineHost.Touch(TouchPhase.Moved, to);
            EngineHost.RunFrames(1);
            EngineHost.Touch(TouchPhase.Ended, to);
            EngineHost.RunFrames(2);
            EngineHost.RunUntil(() => BoardUtil.BoardModel != board || board.MyState == BoardModel.BoardState.AWAITING_MOVE, SwapFrames);
            return true;
        }

        /// <summary>
        /// A finger put down on the tile and lifted without moving (a booster aimed at the tile), then frames until the
        /// board awaits a move again.
        /// </summary>
        public bool Touch(int x, int y)
        {
            BoardModel board = BoardUtil.BoardModel;
            if (board == null || BoardUtil.BoardCamera == null || !BoardUtil.BoardCamera.gameObject.activeInHierarchy) return false;
            Vector3 at = BoardUtil.TileCoordToScreenCoord(x, y);
            EngineHost.Touch(TouchPhase.Began, at);
            EngineHost.RunFrames(1);
            EngineHost.Touch(TouchPhase.Ended, at);
            EngineHost.RunFrames(2);
            EngineHost.RunUntil(() => BoardUtil.BoardModel != board || board.MyState == BoardModel.BoardState.AWAITING_MOVE, SwapFrames);
            return true;
        }

        /// <summary>
        /// "NAME#N": the Nth (from 1) button of that name in the open menus, where a list's rows share one name.
        /// </summary>
        private static bool TapNth(string name)
        {
            int hash = name.LastIndexOf('#');
            if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out int n)) return false;
            var buttons = new System.Collections.Generic.List<Button>();
            foreach (MenuManager.MenuEntry entry in MenuManager.GetMenuStack())
                if (entry.MenuGameObject != null && entry.MenuGameObject.activeInHierarchy)
                    buttons.AddRange(Array.FindAll(entry.MenuGameObject.GetComponentsInChildren<Button>(), b => b.name == name.Substring(0, hash) && Seen(b.transform)));
            if (n < 1 || n > buttons.Count || !buttons[n - 1].interactable) return false;
            buttons[n - 1].onClick.Invoke();
            return true;
        }

        /// <summary>
        /// A finger put down and lifted on the world object of that name (one with a collider), at its screen position
        /// through the camera of the game's state; false when there is none or it is off the screen.
        /// </summary>
        public bool TouchWorld(string name)
        {
            // "NAME#N": the Nth object of that name beside the first (a map's level nodes share one name).
            int hash = name.LastIndexOf('#');
            GameObject target = GameObject.Find(hash < 0 ? name : name.Substring(0, hash));
            if (hash >= 0 && target != null && target.transform.parent != null && int.TryParse(name.Substring(hash + 1), out int n))
            {
                int seen = 0;
                GameObject nth = null;
                foreach (Transform sibling in target.transform.parent)
                    if (sibling.name == target.name && sibling.gameObject.activeInHierarchy && ++seen == n) nth = sibling.gameObject;
                target = nth;
            }
            // An enabled one: a ray meets no other.
            Collider collider = target == null ? null : Array.Find(target.GetComponentsInChildren<Collider>(), c => c.enabled);
            Camera camera = GameManager.State == GameState.BOARD ? BoardUtil.BoardCamera
                : GameManager.State == GameState.CONTENT_EVENT ? ContentEventMenuController.instance?.EventCam
                : GameManager.State == GameState.SAFARI && SafariPanelController.instance != null ? SafariPanelController.instance.RenderCam : CameraManager.GetCamera();
            if (collider == null || camera == null) return false;
            Vector3 screen = camera.WorldToScreenPoint(collider is BoxCollider box ? box.transform.TransformPoint(box.center) : collider.transform.position);
            if (screen.z <= 0 || screen.x < 0 || screen.y < 0 || screen.x > Screen.width || screen.y > Screen.height) return false;
            EngineHost.Touch(TouchPhase.Began, screen);
            EngineHost.RunFrames(1);
            EngineHost.Touch(TouchPhase.Ended, screen);
            EngineHost.RunFrames(1);
            return true;
        }

        /// <summary>The active screen: the open menus with their labels and buttons, the level's HUD and its board as a grid.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            foreach (MenuManager.MenuEntry entry in MenuManager.GetMenuStack())
                if (entry.MenuGameObject != null && entry.MenuGameObject.activeInHierarchy) Describe(entry.MenuGameObject, sb);
            if (GameManager.State != GameState.BOARD && TrackManager.FirstLevel > 0)
            {
                // The map: its levels, and those a player may pick, each with the stars its node shows.
                var playable = new System.Collections.Generic.List<string>();
                var stars = new System.Collections.Generic.List<string>();
                for (int level = TrackManager.FirstLevel; level <= TrackManager.LastLevel; level++)
                    if (TrackManager.GetLevelNode(level) is LevelNode node && node.Playable)
                    {
                        playable.Add(level.ToString());
                        int shown = node.Stars == null ? 0 : Array.FindAll(node.Stars, star => star != null && star.activeSelf).Length;
                        if (shown > 0) stars.Add(level + " " + new string('*', shown));
                    }
                sb.Append("map: levels ").Append(TrackManager.FirstLevel).Append('-').Append(TrackManager.LastLevel)
                  .Append(", playable: ").Append(string.Join(" ", playable))
                  .Append(stars.Count > 0 ? ", stars: " + string.Join(", ", stars) : "").AppendLine();
            }
            BoardModel board = BoardUtil.BoardModel;
            if (board != null && BoardUtil.InGameView != null && BoardUtil.InGameView.InGameUI != null && BoardUtil.InGameView.InGameUI.activeInHierarchy)
            {
                Describe(BoardUtil.InGameView.InGameUI, sb);
                sb.Append("board ").Append(board.TileWidth).Append('x').Append(board.TileHeight).Append(", ").Append(board.MyState).Append(", ").Append(BoardStartupManager.GetState()).AppendLine();
                for (int y = board.TileHeight - 1; y >= 0; y--)
                {
                    sb.Append(y.ToString().PadLeft(3)).Append(' ');
                    for (int x = 0; x < board.TileWidth; x++) sb.Append(' ').Append(Piece(board.GetTile(x, y)));
                    sb.AppendLine();
                }
                sb.Append("    ");
                for (int x = 0; x < board.TileWidth; x++) sb.Append(x.ToString().PadLeft(3));
                sb.AppendLine();
                // The alternators on the board, each at its tile with its state.
                if (board.ActiveAlternators != null && board.ActiveAlternators.Count > 0)
                    sb.Append("alternators: ").Append(string.Join(", ", board.ActiveAlternators.ConvertAll(a => a.X + "," + a.Y + " " + a.CurrentState))).AppendLine();
            }
            return sb.ToString();
        }

        // A menu's name, then its buttons (by object name, to tap) and its other labels.
        private static void Describe(GameObject menu, StringBuilder sb)
        {
            sb.Append('[').Append(menu.name).AppendLine("]");
            foreach (Transform t in menu.GetComponentsInChildren<Transform>())
            {
                if (!Seen(t)) continue;
                if (t.GetComponent<Button>() != null)
                {
                    Text label = t.GetComponentInChildren<Text>();
                    sb.Append("  (").Append(t.name).Append(')').Append(label != null ? " " + label.text : "").AppendLine();
                }
                else if (t.GetComponent<Toggle>() is Toggle toggle)
                    sb.Append("  <").Append(t.name).Append("> ").Append(toggle.isOn ? "on" : "off").AppendLine();
                else if (t.GetComponent<InputField>() is InputField field)
                    sb.Append("  {").Append(t.name).Append("}: ").Append(field.text).AppendLine();
                else if (t.GetComponent<Text>() is Text text && t.GetComponentInParent<Button>() == null && t.GetComponentInParent<InputField>() == null)
                    sb.Append("  ").Append(Path(t, menu.transform)).Append(": ").Append(text.text).AppendLine();
            }
        }

        // An object scaled to zero (itself or a parent) has no area on the screen: it shows nothing and takes no touch.
        private static bool Seen(Transform t) => t != null && t.lossyScale.x != 0f && t.lossyScale.y != 0f;

        private static string Path(Transform t, Transform root) => t.parent == root || t.parent == null ? t.name : Path(t.parent, root) + "/" + t.name;

        // Two letters a tile: its piece's colour and kind ("R " a red piece, "R-" a row breaker, "**" a rainbow), ". " none;
        // "r#" a piece held (caged) that can't be swapped, "##" an obstacle in its place.
        private static string Piece(TileModel tile)
        {
            if (tile == null || !tile.Active) return "  ";
            BlockModel block = tile.SwappableBlock();
            if (block == null) return tile.Blocks[TileModel.STATIONARY_LAYER] != null ? "##" : ". ";
            if (!block.IsSwappable) return char.ToLower(block.Color == BlockColors.NONE ? '?' : block.Color.ToString()[0]) + "#";
            string color = block.Color == BlockColors.NONE ? "?" : block.Color.ToString().Substring(0, 1);
            switch (block.Type)
            {
                case BlockTypes.MATCH: return color + " ";
                case BlockTypes.ROW_BREAKER: return color + "-";
                case BlockTypes.COLUMN_BREAKER: return color + "|";
                case BlockTypes.X_BREAKER: return color + "x";
                case BlockTypes.BOMB_BREAKER: return color + "o";
                case BlockTypes.ROCKET: return color + "^";
                case BlockTypes.RAINBOW: return "**";
                default: return color + "#";
            }
        }

        // What scene "GameMain" holds: the UI's event system, the splash (SplashController) with the startup objects and the launch object (CommonStartup).
        private static void BuildScene(string scene)
        {
            if (scene != "GameMain") return;
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            var splash = new GameObject("Splash");
            splash.SetActive(false);
            SplashController controller = splash.AddComponent<SplashController>();
            controller._startupPrefabs = new[] { Resources.Load<GameObject>("Startup") };
            controller._gameLaunchPrefab = Resources.Load<GameObject>("GameLaunch");
            splash.SetActive(true);
        }
    }
}
