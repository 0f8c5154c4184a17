// The host's part of the game (what Unity does in a build): starts the credit server stand-in, creates the
// GameInit object, steps the engine loop, delivers typed commands as input and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CreditServerStub;
using HedgehogTeam.EasyTouch;
using Ixberex;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>Takes the game's log lines: keeps the channel's tips, shows logged errors, echoes all to stderr with --log.</summary>
    class LogWriter : TextWriter
    {
        readonly StringBuilder m_Line = new StringBuilder();
        public bool echo;
        public string tip;

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            if (value != '\n')
            {
                m_Line.Append(value);
                return;
            }
            string line = m_Line.ToString().TrimEnd('\r');
            m_Line.Clear();
            if (line.StartsWith("[Tips] "))
            {
                tip = line.Substring(7);
            }
            if (line.StartsWith("Error: "))
            {
                Program.Out.WriteLine("! log " + line);
            }
            if (echo)
            {
                Program.Err.WriteLine(line);
            }
        }
    }

    public static class Program
    {
        const float FRAME = 1f / 30f;
        const string USAGE = " (click NAME, tap COL ROW, drag PIECE ROW COL, hammer ROW COL, key KEYCODE, wait SECONDS, quit)";

        public static readonly TextWriter Err = Console.Error;
        public static readonly TextWriter Out = Console.Out;
        static readonly LogWriter s_Log = new LogWriter();
        static int s_ErrorsShown;
        static string s_LastFloat;

        public static int Main(string[] args)
        {
            s_Log.echo = args.Contains("--log");
            int seed = Array.IndexOf(args, "--seed");
            if (seed >= 0 && seed + 1 < args.Length)
            {
                UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
            }
            Console.SetOut(s_Log);
            Console.SetError(s_Log);
            CreditServer server = StartServer();
            new GameObject("GameInit").AddComponent<GameInit>();
            // Loads (Addressables) complete on later frames and the credit requests are real HTTP: real time passes too.
            Run(2f, 25);
            PrintScreen();
            bool piped = Console.IsInputRedirected;
            string line;
            while ((line = Prompt(piped)) != null && line != "quit")
            {
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                try
                {
                    if (!Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                    {
                        Out.WriteLine("? unknown command or arguments: " + line + USAGE);
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Out.WriteLine("! exception: " + Describe(e));
                }
                PrintScreen();
            }
            server.Stop();
            return 0;
        }

        /// <summary>The next typed line (null at the end of input); a piped line is echoed so the output reads as a play.</summary>
        static string Prompt(bool piped)
        {
            Out.Write(piped ? "" : "> ");
            string line = Console.ReadLine()?.Trim();
            if (piped && !string.IsNullOrEmpty(line))
            {
                Out.WriteLine("> " + line);
            }
            return line;
        }

        // The credit server stand-in keeps its accounts beside the saved data, so the account outlives a restart.
        static string ServerState => Path.Combine(Application.persistentDataPath, "creditserver.json");

        static CreditServer StartServer()
        {
            var server = new CreditServer();
            try
            {
                server.Start(CreditHttpConfig.serverUrl, ServerState);
            }
            catch (Exception e)
            {
                string url = "http://127.0.0.1:" + CreditServer.FreePort() + "/";
                Out.WriteLine("credit server: " + CreditHttpConfig.serverUrl + " is busy (" + e.Message + "), using " + url);
                CreditHttpConfig.serverUrl = url;
                server = new CreditServer();
                server.Start(url, ServerState);
            }
            return server;
        }

        /// <summary>Steps the loop for that much game time in 1/30 s frames, sleeping a little so HTTP answers come in.</summary>
        public static void Run(float seconds, int sleepMs = 5)
        {
            for (int i = Math.Max(1, (int)Math.Round(seconds / FRAME)); i > 0; i--)
            {
                EngineLoop.Step(FRAME);
                while (s_ErrorsShown < EngineLoop.Errors.Count)
                {
                    Out.WriteLine("! error: " + Describe(EngineLoop.Errors[s_ErrorsShown++]));
                }
                Thread.Sleep(sleepMs);
            }
        }

        static string Describe(Exception e) => e.GetType().Name + ": " + e.Message + " " + (e.StackTrace?.Split('\n')[0].Trim() ?? "");

        static bool Execute(string[] w)
        {
            int[] n = w.Skip(1).Select(x => int.TryParse(x, out int v) ? v : int.MinValue).ToArray();
            bool ints = n.Length > 0 && n.All(v => v != int.MinValue);
            switch (w[0])
            {
                case "click" when w.Length > 1:
                    Click(string.Join(" ", w.Skip(1)));
                    break;
                case "tap" when ints && n.Length == 2:
                    Tap(n[0], n[1]);
                    break;
                case "drag" when ints && n.Length == 3:
                    Drag(n[0], n[1], n[2]);
                    break;
                case "hammer" when ints && n.Length == 2:
                    Hammer(n[0], n[1]);
                    break;
                case "key" when w.Length == 2 && Enum.TryParse(w[1], true, out KeyCode key):
                    Input.QueueKeyDown(key);
                    break;
                case "wait" when w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s) && s >= 0:
                    Run(s);
                    return true;
                default:
                    return false;
            }
            Run(0.5f);
            return true;
        }

        /// <summary>The open panels (children of UIRoot.panelRoot holding a panel), back to front.</summary>
        public static List<Transform> Panels()
        {
            UIRoot root = Object.FindObjectOfType<UIRoot>();
            var list = new List<Transform>();
            for (int i = 0; root != null && root.panelRoot != null && i < root.panelRoot.childCount; i++)
            {
                Transform t = root.panelRoot.GetChild(i);
                if (t.gameObject.activeInHierarchy && t.GetComponent<AbstractPanel>() != null)
                {
                    list.Add(t);
                }
            }
            return list;
        }

        /// <summary>What a click reaches on a panel: its buttons, then its toggles.</summary>
        static IEnumerable<Selectable> Selectables(Transform panel) => panel.GetComponentsInChildren<Button>().Concat<Selectable>(panel.GetComponentsInChildren<Toggle>());

        public static void Click(string name)
        {
            Selectable off = null;
            foreach (Transform panel in Enumerable.Reverse(Panels()))
            {
                foreach (Selectable button in Selectables(panel))
                {
                    if (button.name == name && button.enabled && button.interactable)
                    {
                        if (button is Toggle toggle)
                        {
                            // As Unity's Toggle on a click; the group keeps its last one on unless allowSwitchOff.
                            toggle.isOn = !toggle.isOn;
                            return;
                        }
                        ((Button)button).onClick.Invoke();
                        return;
                    }
                    off = button.name == name ? button : off;
                }
            }
            Out.WriteLine(off != null ? "? button " + name + " is not interactable" : "? no button " + name + " on the open panels");
        }

        public static void Tap(int col, int row)
        {
            ClassicGridItem tile = Object.FindObjectsOfType<ClassicGridItem>().FirstOrDefault(t => t.posX == col && t.posY == row);
            if (tile == null)
            {
                Out.WriteLine("? no tile at column " + col + ", row " + row);
                return;
            }
            EasyTouch.RaiseTouch(Camera.main.WorldToScreenPoint(tile.transform.position));
        }

        public static CubeGridItem BoardCell(int row, int col)
        {
            CubeGridItem cell = Object.FindObjectsOfType<CubeGridItem>().FirstOrDefault(g => g.posX == row && g.posY == col);
            if (cell == null)
            {
                Out.WriteLine("? no block-puzzle board cell at row " + row + ", column " + col);
            }
            return cell;
        }

        /// <summary>The first shown cell of a piece, in the order its shape is read (rows, then columns).</summary>
        static CubeGridItemView FirstCell(CubeItemView view) => view.GridItems?.Cast<CubeGridItemView>().FirstOrDefault(c => c != null && c.Sprite.enabled);

        public static void Drag(int piece, int row, int col)
        {
            CubeItemRoot root = Object.FindObjectOfType<CubeItemRoot>();
            CubeItemView view = root != null && root.CubeItemViews != null && piece >= 0 && piece < root.CubeItemViews.Length ? root.CubeItemViews[piece] : null;
            CubeGridItemView first = view != null ? FirstCell(view) : null;
            CubeGridItem cell = BoardCell(row, col);
            if (first == null)
            {
                Out.WriteLine(view == null ? "? no piece " + piece : "? piece " + piece + " is used");
            }
            else if (cell != null)
            {
                // The piece is pressed on its first cell, which is dragged over the target cell.
                Camera cam = Camera.main;
                Press(view, cam.WorldToScreenPoint(first.transform.position), cam.WorldToScreenPoint(cell.transform.position), () => cam.WorldToScreenPoint(first.transform.position));
            }
        }

        public static void Hammer(int row, int col)
        {
            HammerTool tool = Object.FindObjectOfType<HammerTool>();
            Animation hammer = tool != null ? tool.GetComponentInChildren<Animation>(true) : null;
            UIRoot root = Object.FindObjectOfType<UIRoot>();
            CubeGridItem cell = BoardCell(row, col);
            if (hammer == null || root == null)
            {
                Out.WriteLine("? no hammer on the open panels");
            }
            else if (cell != null)
            {
                // The hammer (on the UI canvas) is dragged over the target cell (in the world).
                Camera ui = root.uiCamera;
                Press(tool, ui.WorldToScreenPoint(tool.transform.position), Camera.main.WorldToScreenPoint(cell.transform.position), () => ui.WorldToScreenPoint(hammer.transform.position));
            }
        }

        /// <summary>Pointer down at start, drags until the dragged thing (a screen point) lies on the target, pointer up;
        /// as Unity's EventSystem, only when the top-most raycast target at start is the handler or a child of it.</summary>
        static void Press(MonoBehaviour handler, Vector2 start, Vector2 target, Func<Vector3> dragged)
        {
            GameObject hit = EventSystemRaycast.Top(start);
            if (hit == null || !hit.transform.IsChildOf(handler.transform))
            {
                Out.WriteLine("? the press on " + handler.name + " lands on " + (hit != null ? hit.name : "nothing"));
                return;
            }
            var ev = new PointerEventData { position = start, pressPosition = start };
            ((IPointerDownHandler)handler).OnPointerDown(ev);
            EngineLoop.Step(FRAME);
            for (int i = 0; i < 2; i++)
            {
                ((IDragHandler)handler).OnDrag(ev);
                ev.position += target - (Vector2)dragged();
            }
            ((IDragHandler)handler).OnDrag(ev);
            EngineLoop.Step(FRAME);
            ((IPointerUpHandler)handler).OnPointerUp(ev);
        }

        /// <summary>One letter a colour: the first of its GridItemType name, K for Black, * for Boom (a piece that cannot be put).</summary>
        static char Letter(GridItemType type) => type == GridItemType.None ? '.' : type == GridItemType.Black ? 'K' : type == GridItemType.Boom ? '*' : type.ToString()[0];

        /// <summary>A piece cell's colour, read from its sprite (named after the colour, e.g. cube_red).</summary>
        static char Letter(Sprite sprite)
        {
            string name = sprite != null ? sprite.name.Substring(sprite.name.LastIndexOf('_') + 1) : "";
            return Enum.TryParse(name, true, out GridItemType type) ? Letter(type) : '?';
        }

        /// <summary>Not hidden by a transparent CanvasGroup between it and the panel.</summary>
        static bool Visible(Component c, Transform panel)
        {
            for (Transform t = c.transform; t != panel; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0f)
                {
                    return false;
                }
            }
            return true;
        }

        static void PrintScreen()
        {
            var o = new StringBuilder();
            foreach (Transform panel in Panels())
            {
                o.Append("[" + panel.name + "]");
                foreach (Text text in panel.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text) && Visible(t, panel)))
                {
                    o.Append("  " + text.name + " \"" + text.text.Replace("\n", " / ") + "\"");
                }
                o.Append("\n    buttons:");
                foreach (Selectable button in Selectables(panel).Where(b => b.enabled))
                {
                    o.Append(" " + button.name + (button is Toggle toggle && toggle.isOn ? "(on)" : "") + (button.interactable ? "" : "(off)"));
                }
                o.AppendLine();
            }
            PrintCubeBoard(o);
            PrintClassicBoard(o);
            string msg = FloatMessage.S.LastMsg;
            if (msg != null && msg != s_LastFloat)
            {
                o.AppendLine("message: " + msg);
                s_LastFloat = msg;
            }
            if (s_Log.tip != null)
            {
                o.AppendLine("tips: " + s_Log.tip);
                s_Log.tip = null;
            }
            Out.Write(o.Append('\n').ToString());
            Out.Flush();
        }

        /// <summary>The 8x8 board (row 0 at the top) and beside it the three pieces, "-" for a used one.</summary>
        static void PrintCubeBoard(StringBuilder o)
        {
            CubeGridItem[] cells = Object.FindObjectsOfType<CubeGridItem>();
            if (cells.Length == 0)
            {
                return;
            }
            var board = new char[8, 8];
            foreach (CubeGridItem cell in cells.Where(g => g.posX >= 0 && g.posX < 8 && g.posY >= 0 && g.posY < 8 && g.ItemData != null))
            {
                board[cell.posX, cell.posY] = cell.IsFilled() ? Letter(cell.ItemData.color) : '.';
            }
            var pieces = new List<string>[3];
            CubeItemRoot root = Object.FindObjectOfType<CubeItemRoot>();
            for (int p = 0; p < 3; p++)
            {
                pieces[p] = new List<string> { "-" };
                CubeItemView view = root != null && root.CubeItemViews != null && p < root.CubeItemViews.Length ? root.CubeItemViews[p] : null;
                if (view == null || FirstCell(view) == null)
                {
                    continue;
                }
                // The shown cells of its 5x5 grid, cut to their bounding box.
                var shown = Enumerable.Range(0, 25).Select(i => (r: i / 5, c: i % 5)).Where(x => view.GridItems[x.r, x.c].Sprite.enabled).ToList();
                int c0 = shown.Min(x => x.c), c1 = shown.Max(x => x.c);
                pieces[p].Clear();
                for (int r = shown.Min(x => x.r); r <= shown.Max(x => x.r); r++)
                {
                    pieces[p].Add(new string(Enumerable.Range(c0, c1 - c0 + 1).Select(c => shown.Contains((r, c)) ? Letter(view.GridItems[r, c].Sprite.sprite) : ' ').ToArray()));
                }
            }
            o.AppendLine("block puzzle     piece 0  piece 1  piece 2");
            o.AppendLine("   01234567");
            for (int r = 0; r < 8; r++)
            {
                string line = new string(Enumerable.Range(0, 8).Select(c => board[r, c] == '\0' ? ' ' : board[r, c]).ToArray());
                o.AppendLine((" " + r + " " + line + "      " + string.Concat(pieces.Select(p => (r < p.Count ? p[r] : "").PadRight(9)))).TrimEnd());
            }
        }

        /// <summary>The 10x10 tap-to-clear board, row 0 at the bottom as on the screen.</summary>
        static void PrintClassicBoard(StringBuilder o)
        {
            ClassicGridItem[] tiles = Object.FindObjectsOfType<ClassicGridItem>();
            if (tiles.Length == 0)
            {
                return;
            }
            var board = new char[10, 10];
            foreach (ClassicGridItem tile in tiles.Where(t => t.posX >= 0 && t.posX < 10 && t.posY >= 0 && t.posY < 10))
            {
                board[tile.posX, tile.posY] = Letter(tile.itemType);
            }
            o.AppendLine("tap to clear (column across, row up)");
            for (int row = 9; row >= 0; row--)
            {
                o.AppendLine(" " + row + " " + new string(Enumerable.Range(0, 10).Select(c => board[c, row] == '\0' ? '.' : board[c, row]).ToArray()));
            }
            o.AppendLine("   0123456789");
        }
    }
}
