// The host's part of the game (what Unity does in a build): starts the credit server stand-in, creates the
// GameInit object, steps the engine loop, delivers typed commands as input and prints the screen as text.
using System;
using System.Collections.Generic;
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
    /// <summary>Takes the game's log lines: keeps the channel's tips, echoes all to stderr with --log.</summary>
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
            if (echo)
            {
                Program.Err.WriteLine(line);
            }
        }
    }

    public static class Program
    {
        const float FRAME = 1f / 30f;

        public static readonly TextWriter Err = Console.Error;
        static readonly TextWriter s_Out = Console.Out;
        static readonly LogWriter s_Log = new LogWriter();
        static int s_ErrorsShown;
        static string s_LastFloat;

        public static int Main(string[] args)
        {
            s_Log.echo = args.Contains("--log");
            Console.SetOut(s_Log);
            Console.SetError(s_Log);
            CreditServer server = StartServer();
            new GameObject("GameInit").AddComponent<GameInit>();
            // Loads (Addressables) complete on later frames; the credit requests are real HTTP.
            Run(2f, 25);
            PrintScreen();
            bool piped = Console.IsInputRedirected;
            while (true)
            {
                if (!piped)
                {
                    s_Out.Write("> ");
                }
                string line = Console.ReadLine();
                if (line == null)
                {
                    break;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (piped)
                {
                    s_Out.WriteLine("> " + line);
                }
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e)
                {
                    s_Out.WriteLine("! exception: " + Describe(e));
                }
                PrintScreen();
            }
            server.Stop();
            return 0;
        }

        static CreditServer StartServer()
        {
            var server = new CreditServer();
            try
            {
                server.Start(CreditHttpConfig.serverUrl);
            }
            catch (Exception e)
            {
                string url = "http://127.0.0.1:" + CreditServer.FreePort() + "/";
                s_Out.WriteLine("credit server: " + CreditHttpConfig.serverUrl + " is busy (" + e.Message + "), using " + url);
                CreditHttpConfig.serverUrl = url;
                server = new CreditServer();
                server.Start(url);
            }
            return server;
        }

        /// <summary>Steps the loop for that much game time in 1/30 s frames, sleeping a little so HTTP answers come in.</summary>
        static void Run(float seconds, int sleepMs = 5)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FRAME));
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.Step(FRAME);
                ShowErrors();
                Thread.Sleep(sleepMs);
            }
        }

        static void ShowErrors()
        {
            while (s_ErrorsShown < EngineLoop.Errors.Count)
            {
                s_Out.WriteLine("! error: " + Describe(EngineLoop.Errors[s_ErrorsShown++]));
            }
        }

        static string Describe(Exception e)
        {
            string at = e.StackTrace?.Split('\n')[0].Trim() ?? "";
            return e.GetType().Name + ": " + e.Message + " " + at;
        }

        static void Execute(string[] w)
        {
            int a = 0, b = 0, c = 0;
            bool ints = w.Length > 1 && int.TryParse(w[1], out a) && (w.Length < 3 || int.TryParse(w[2], out b)) && (w.Length < 4 || int.TryParse(w[3], out c));
            switch (w[0])
            {
                case "click" when w.Length > 1:
                    Click(string.Join(" ", w.Skip(1)));
                    break;
                case "tap" when ints && w.Length == 3:
                    Tap(a, b);
                    break;
                case "drag" when ints && w.Length == 4:
                    Drag(a, b, c);
                    break;
                case "hammer" when ints && w.Length == 3:
                    Hammer(a, b);
                    break;
                case "key" when w.Length == 2 && Enum.TryParse(w[1], true, out KeyCode key):
                    Input.QueueKeyDown(key);
                    break;
                case "wait" when w.Length == 2 && float.TryParse(w[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s) && s >= 0:
                    Run(s);
                    return;
                default:
                    s_Out.WriteLine("? unknown command or arguments: " + string.Join(" ", w) + " (click NAME, tap COL ROW, drag PIECE ROW COL, hammer ROW COL, key KEYCODE, wait SECONDS, quit)");
                    return;
            }
            Run(0.5f);
        }

        /// <summary>The open panels, back to front.</summary>
        static List<Transform> Panels()
        {
            var list = new List<Transform>();
            UIRoot root = Object.FindObjectOfType<UIRoot>();
            if (root != null && root.panelRoot != null)
            {
                foreach (Transform t in root.panelRoot)
                {
                    if (t.gameObject.activeInHierarchy)
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        static void Click(string name)
        {
            Button off = null;
            foreach (Transform panel in Enumerable.Reverse(Panels()))
            {
                foreach (Button button in panel.GetComponentsInChildren<Button>())
                {
                    if (button.name != name || !button.enabled)
                    {
                        continue;
                    }
                    if (button.interactable)
                    {
                        button.onClick.Invoke();
                        return;
                    }
                    off = button;
                }
            }
            s_Out.WriteLine(off != null ? "? button " + name + " is not interactable" : "? no button " + name + " on the open panels");
        }

        static void Tap(int col, int row)
        {
            ClassicGridItem tile = Object.FindObjectsOfType<ClassicGridItem>().FirstOrDefault(t => t.posX == col && t.posY == row);
            if (tile == null)
            {
                s_Out.WriteLine("? no tile at column " + col + ", row " + row);
                return;
            }
            EasyTouch.RaiseTouch(Camera.main.WorldToScreenPoint(tile.transform.position));
        }

        static CubeGridItem BoardCell(int row, int col)
        {
            CubeGridItem cell = Object.FindObjectsOfType<CubeGridItem>().FirstOrDefault(g => g.posX == row && g.posY == col);
            if (cell == null)
            {
                s_Out.WriteLine("? no block-puzzle board cell at row " + row + ", column " + col);
            }
            return cell;
        }

        /// <summary>The first shown cell of a piece, in the order its shape is read (rows, then columns).</summary>
        static CubeGridItemView FirstCell(CubeItemView view)
        {
            if (view.GridItems == null)
            {
                return null;
            }
            foreach (CubeGridItemView cell in view.GridItems)
            {
                if (cell != null && cell.Sprite.enabled)
                {
                    return cell;
                }
            }
            return null;
        }

        static void Drag(int piece, int row, int col)
        {
            CubeItemRoot root = Object.FindObjectOfType<CubeItemRoot>();
            if (root == null || root.CubeItemViews == null || piece < 0 || piece >= root.CubeItemViews.Length)
            {
                s_Out.WriteLine("? no piece " + piece);
                return;
            }
            CubeItemView view = root.CubeItemViews[piece];
            CubeGridItemView first = FirstCell(view);
            CubeGridItem cell = BoardCell(row, col);
            if (first == null)
            {
                s_Out.WriteLine("? piece " + piece + " is used");
            }
            if (first == null || cell == null)
            {
                return;
            }
            Camera cam = Camera.main;
            Vector2 finger = cam.WorldToScreenPoint(view.transform.position);
            var ev = new PointerEventData { position = finger, pressPosition = finger };
            ((IPointerDownHandler)view).OnPointerDown(ev);
            EngineLoop.Step(FRAME);
            // The finger moves until the piece's first cell lies over the target cell.
            for (int i = 0; i < 2; i++)
            {
                ev.position = finger;
                ((IDragHandler)view).OnDrag(ev);
                finger += (Vector2)(cam.WorldToScreenPoint(cell.transform.position) - cam.WorldToScreenPoint(first.transform.position));
            }
            EngineLoop.Step(FRAME);
            ((IPointerUpHandler)view).OnPointerUp(ev);
        }

        static void Hammer(int row, int col)
        {
            HammerTool tool = Object.FindObjectOfType<HammerTool>();
            UIRoot root = Object.FindObjectOfType<UIRoot>();
            CubeGridItem cell = BoardCell(row, col);
            Animation hammer = tool != null ? tool.GetComponentInChildren<Animation>(true) : null;
            if (tool == null || hammer == null)
            {
                s_Out.WriteLine("? no hammer on the open panels");
            }
            if (tool == null || hammer == null || root == null || cell == null)
            {
                return;
            }
            Camera ui = root.uiCamera;
            Vector2 target = Camera.main.WorldToScreenPoint(cell.transform.position);
            Vector2 finger = ui.WorldToScreenPoint(tool.transform.position);
            var ev = new PointerEventData { position = finger, pressPosition = finger };
            ((IPointerDownHandler)tool).OnPointerDown(ev);
            EngineLoop.Step(FRAME);
            for (int i = 0; i < 2; i++)
            {
                ev.position = finger;
                ((IDragHandler)tool).OnDrag(ev);
                finger += target - (Vector2)ui.WorldToScreenPoint(hammer.transform.position);
            }
            EngineLoop.Step(FRAME);
            ((IPointerUpHandler)tool).OnPointerUp(ev);
        }

        static char Letter(GridItemType type)
        {
            switch (type)
            {
                case GridItemType.None: return '.';
                case GridItemType.Black: return 'K';
                case GridItemType.Boom: return '*';
                default: return type.ToString()[0];
            }
        }

        /// <summary>A piece cell's colour, read from its sprite (named after the colour, e.g. cube_red).</summary>
        static char Letter(Sprite sprite)
        {
            string name = sprite != null ? sprite.name.Substring(sprite.name.LastIndexOf('_') + 1) : "";
            return Enum.TryParse(name, true, out GridItemType type) ? Letter(type) : '?';
        }

        static bool Visible(Component c, Transform panel)
        {
            for (Transform t = c.transform; t != null && t != panel.parent; t = t.parent)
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
                foreach (Text text in panel.GetComponentsInChildren<Text>())
                {
                    if (text.enabled && !string.IsNullOrEmpty(text.text) && Visible(text, panel))
                    {
                        o.Append("  " + text.name + " \"" + text.text.Replace("\n", " / ") + "\"");
                    }
                }
                o.Append("\n    buttons:");
                foreach (Button button in panel.GetComponentsInChildren<Button>())
                {
                    if (button.enabled)
                    {
                        o.Append(" " + button.name + (button.interactable ? "" : "(off)"));
                    }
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
            s_Out.Write(o.Append('\n').ToString());
            s_Out.Flush();
        }

        static void PrintCubeBoard(StringBuilder o)
        {
            CubeGridItem[] cells = Object.FindObjectsOfType<CubeGridItem>();
            if (cells.Length == 0)
            {
                return;
            }
            var board = new char[8, 8];
            foreach (CubeGridItem cell in cells)
            {
                if (cell.posX >= 0 && cell.posX < 8 && cell.posY >= 0 && cell.posY < 8 && cell.ItemData != null)
                {
                    board[cell.posX, cell.posY] = cell.IsFilled() ? Letter(cell.ItemData.color) : '.';
                }
            }
            // Each piece's shown cells, cut to their bounding box; "-" when used, "*" cells cannot be put.
            var pieces = new List<string>[3];
            CubeItemRoot root = Object.FindObjectOfType<CubeItemRoot>();
            for (int p = 0; p < 3; p++)
            {
                pieces[p] = new List<string>();
                CubeItemView view = root != null && root.CubeItemViews != null && p < root.CubeItemViews.Length ? root.CubeItemViews[p] : null;
                if (view == null || FirstCell(view) == null)
                {
                    pieces[p].Add("-");
                    continue;
                }
                var shown = new List<(int r, int c)>();
                for (int r = 0; r < 5; r++)
                {
                    for (int c = 0; c < 5; c++)
                    {
                        if (view.GridItems[r, c].Sprite.enabled)
                        {
                            shown.Add((r, c));
                        }
                    }
                }
                int r0 = shown.Min(s => s.r), r1 = shown.Max(s => s.r), c0 = shown.Min(s => s.c), c1 = shown.Max(s => s.c);
                for (int r = r0; r <= r1; r++)
                {
                    var line = new StringBuilder();
                    for (int c = c0; c <= c1; c++)
                    {
                        line.Append(shown.Contains((r, c)) ? Letter(view.GridItems[r, c].Sprite.sprite) : ' ');
                    }
                    pieces[p].Add(line.ToString());
                }
            }
            o.AppendLine("block puzzle     piece 0  piece 1  piece 2");
            o.AppendLine("   01234567");
            for (int r = 0; r < 8; r++)
            {
                o.Append(" " + r + " ");
                for (int c = 0; c < 8; c++)
                {
                    o.Append(board[r, c] == '\0' ? ' ' : board[r, c]);
                }
                o.Append("      ");
                for (int p = 0; p < 3; p++)
                {
                    o.Append((r < pieces[p].Count ? pieces[p][r] : "").PadRight(9));
                }
                o.Append('\n');
            }
        }

        static void PrintClassicBoard(StringBuilder o)
        {
            ClassicGridItem[] tiles = Object.FindObjectsOfType<ClassicGridItem>();
            if (tiles.Length == 0)
            {
                return;
            }
            var board = new char[10, 10];
            foreach (ClassicGridItem tile in tiles)
            {
                if (tile.posX >= 0 && tile.posX < 10 && tile.posY >= 0 && tile.posY < 10)
                {
                    board[tile.posX, tile.posY] = Letter(tile.itemType);
                }
            }
            o.AppendLine("tap to clear (column across, row up)");
            for (int row = 9; row >= 0; row--)
            {
                o.Append(" " + row + " ");
                for (int col = 0; col < 10; col++)
                {
                    o.Append(board[col, row] == '\0' ? '.' : board[col, row]);
                }
                o.Append('\n');
            }
            o.AppendLine("   0123456789");
        }
    }
}
