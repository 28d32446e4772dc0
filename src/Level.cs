/*
 * Builds one dungeon level from a text file, then updates and draws everything on it each frame.
 * The constructor picks themed textures and calls Load. Load fills the tile array and a parallel
 * Node grid used for pathfinding, builds the wall collision rectangles, and places the start
 * point, key, exit, regular enemies and a boss from digit codes. Players are added later through
 * SpawnPlayer, and SetTokens scatters gold and diamonds; both rely on Load having run. Update runs
 * players, enemies and the boss and opens the exit once the boss's hitpoints reach zero, while
 * Draw renders tiles, trap door, actors and tokens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Angry_Wizards
{
    enum LevelTheme
    {
        Goblins,
        Snakes,
        Evil
    }

    class Level
    {
        /// <summary>
        /// Width and height of one grid cell in world pixels. The literals 125 (half a tile) and
        /// 250 used in this class match this value but do not follow it if it changes.
        /// </summary>
        public const int TILE_SIZE = 250;

        List<CPU> CPUs;
        List<Player> players;
        Tile[,] tiles;
        Point gridSize;
 
        Texture2D tileTexture;
        Texture2D wall_01;
        Texture2D wall_02;
        Texture2D trapDoor_closed;
        Texture2D trapDoor_open;

        Point startPoint;

        /// <summary>
        /// Collision rectangle for each cell in world pixels, without Game1.offset. Cells that are
        /// not walls hold the rectangle (-1,-1,-1,-1) rather than an empty one.
        /// </summary>
        Rectangle[,] walls;
        
        List<Token> tokens;
        Token key;
        /// <summary>
        /// Grid cell of the trap door, set by code 4 in the level file. It stays at (0,0) if the
        /// file has no such code or uses the generated "null" layout.
        /// </summary>
        Point exit;
        /// <summary>
        /// Whether the trap door counts as open. Update sets it to true once the boss is dead, and
        /// nothing in this class sets it back to false.
        /// </summary>
        bool open;

        /// <summary>
        /// Pathfinding nodes laid out parallel to tiles; a node is walkable exactly where its tile
        /// is floor.
        /// </summary>
        Node[,] grid;

        LevelTheme levelTheme;
        CPU boss;

        public Point GridSize { get { return gridSize; } }
        public List<Player> Players { get { return players; } set { players = value; } }
        public Tile[,] Tiles { get { return tiles; } }
        public Rectangle[,] Walls { get { return walls; } }
        public Token Key { get { return key; } set { key = value; } }
        public List<Token> Tokens { get { return tokens; } set { tokens = value; } }

        public bool Open { get { return open; } set { open = value; } }
        /// <summary>
        /// Rectangle of the open trap-door texture centred on the middle of the exit tile. For
        /// example, exit (2,3) with a 100x80 texture gives X = 500+125-50 = 575, Y = 750+125-40 =
        /// 835, size 100x80.
        /// </summary>
        public Rectangle ExitBounds { get { return new Rectangle(exit.X * TILE_SIZE + 125 - trapDoor_open.Width / 2, exit.Y * TILE_SIZE + 125 - trapDoor_open.Height / 2, trapDoor_open.Width, trapDoor_open.Height); } }

        public Node[,] Grid { get { return grid; } }

        public List<CPU> CPUS { get { return CPUs; } set { CPUs = value; } }

        public CPU Boss { get { return boss; } set { boss = value; } }

        public Point StartPoint{ get { return startPoint; } }

        /// <summary>
        /// levelTheme and the CPUs list must be set before Load, because level codes 5 and 6 pick
        /// enemy types from the theme and add to that list. The players and tokens lists are
        /// created only after Load, so SpawnPlayer and SetTokens work only once construction has
        /// finished.
        /// </summary>
        public Level(string name, LevelTheme levelTheme)
        {
            switch (levelTheme)
            {
                case LevelTheme.Goblins:
                    tileTexture = Game1.goblinsTile;
                    wall_01 = Game1.goblinsWall_01;
                    wall_02 = Game1.goblinsWall_02;
                    break;
                case LevelTheme.Snakes:
                    tileTexture = Game1.snakesTile;
                    wall_01 = Game1.snakesWall_01;
                    wall_02 = Game1.snakesWall_02;
                    break;
                case LevelTheme.Evil:
                    tileTexture = Game1.evilTile;
                    wall_01 = Game1.evilWall_01;
                    wall_02 = Game1.evilWall_02;
                    break;
            }
            this.levelTheme = levelTheme;
            trapDoor_closed = Game1.trapDoor_closed;
            trapDoor_open = Game1.trapDoor_open;

            CPUs = new List<CPU>();

            Load(name);

            players = new List<Player>();
            tokens = new List<Token>();

            open = false;
        }

        /// <summary>
        /// Each player's gamepad state is looked up by PlayerIndex, so both arrays must cover every
        /// index in use.
        /// </summary>
        public void Update(GamePadState[] gamePadState, GamePadState[] previousGamePadState, Rectangle titleSafeArea)
        {
            // Both flags start true and are cleared by any player who still has lives or
            // hitpoints. With an empty player list, both stay true.
            bool allPlayersOutLives = true;
            bool allPlayersOutHitpoints = true;
            foreach (Player player in players)
            {
                player.Update(gamePadState[player.PlayerIndex], previousGamePadState[player.PlayerIndex], titleSafeArea);
                if (player.Lives > 0)
                    allPlayersOutLives = false;
                if (player.Hitpoints > 0)
                    allPlayersOutHitpoints = false;
            }

            // The game ends when nobody has lives left, or when two or more players are all at
            // zero hitpoints at once. A single player at zero hitpoints with lives remaining does
            // not trigger it here.
            if (allPlayersOutLives || (allPlayersOutHitpoints && players.Count > 1))
            {
                Game1.paused = true;
                Game1.screenManager.screens[(int)Screens.GameOver].Show();
            }

            foreach (CPU CPU in CPUs)
                CPU.Update();

            // The boss is kept apart from CPUs. Its death is the only thing in this class that
            // opens the exit.
            if (boss != null)
            {
                boss.Update();
                if (boss.Hitpoints <= 0)
                    open = true;
            }
        }

        /// <summary>
        /// Floor tiles draw at layer depth 0. Wall tiles draw at depth (y+1)/(gridSize.Y+1), so a
        /// wall at y=4 in a 9-row map uses 5/10 = 0.5, and lower rows get larger depths.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            for (int x = 0; x < gridSize.X; x++)
            {
                for (int y = 0; y < gridSize.Y; y++)
                {
                    if (tiles[x, y] == Tile.Tile)
                        spriteBatch.Draw(tileTexture, new Vector2(x * TILE_SIZE, y * TILE_SIZE) + Game1.offset, null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                    else
                    {
                        // A wall with another wall directly above it uses wall_02 with a 250-pixel
                        // origin, drawn one pixel higher. Any other wall, including every wall in
                        // row 0, uses wall_01 with a 125-pixel origin.
                        if (y > 0)
                        {
                            if (tiles[x, y - 1] == Tile.Wall)
                                spriteBatch.Draw(wall_02, new Vector2(x * TILE_SIZE, y * TILE_SIZE - 1) + Game1.offset, null, Color.White, 0f, new Vector2(0, 250), 1f, SpriteEffects.None, (float)(y+1)/(gridSize.Y+1));
                            else
                                spriteBatch.Draw(wall_01, new Vector2(x * TILE_SIZE, y * TILE_SIZE) + Game1.offset, null, Color.White, 0f, new Vector2(0, 125), 1f, SpriteEffects.None, (float)(y + 1) / (gridSize.Y + 1));
                        }
                        else
                            spriteBatch.Draw(wall_01, new Vector2(x * TILE_SIZE, y * TILE_SIZE) + Game1.offset, null, Color.White, 0f, new Vector2(0, 125), 1f, SpriteEffects.None, (float)(y + 1) / (gridSize.Y + 1));
                    }
                }
            }

            // The trap door is centred on the exit tile's middle (offset by 125) and drawn at
            // depth 0.001, using the open or closed texture according to open.
            if (open)
                spriteBatch.Draw(trapDoor_open, new Vector2(exit.X * TILE_SIZE, exit.Y * TILE_SIZE) + Game1.offset + new Vector2(125), null, Color.White, 0f, new Vector2(trapDoor_open.Width / 2, trapDoor_open.Height / 2), 1f, SpriteEffects.None, 0.001f);
            else
                spriteBatch.Draw(trapDoor_closed, new Vector2(exit.X * TILE_SIZE, exit.Y * TILE_SIZE) + Game1.offset + new Vector2(125), null, Color.White, 0f, new Vector2(trapDoor_closed.Width / 2, trapDoor_closed.Height / 2), 1f, SpriteEffects.None, 0.001f);

            foreach (Player player in players)
                player.Draw(spriteBatch);

            foreach (CPU CPU in CPUs)
                CPU.Draw(spriteBatch);

            if (boss != null)
                boss.Draw(spriteBatch);

            if (key != null)
                key.Draw(spriteBatch);
            
            foreach (Token token in tokens)
                token.Draw(spriteBatch);
        }

        private void Load(string name)
        {
            StreamReader reader = new StreamReader("Content/Levels/" + name + ".txt");
            int.TryParse(reader.ReadLine(), out gridSize.X);
            int.TryParse(reader.ReadLine(), out gridSize.Y);

            tiles = new Tile[gridSize.X, gridSize.Y];
            grid = new Node[gridSize.X, gridSize.Y];

            // The third line is always consumed. If it reads "null", a walled rectangular room is
            // generated; otherwise the map rows start on the fourth line.
            if (reader.ReadLine() == "null")
            {
                for (int x = 0; x < gridSize.X; x++)
                {
                    for (int y = 0; y < gridSize.Y; y++)
                    {
                        // Every border cell becomes a wall and the rest become floor. For example,
                        // a 5x4 grid gets a ring of walls around a 3x2 walkable interior.
                        if (x == 0 || y == 0 || x == gridSize.X - 1 || y == gridSize.Y - 1)
                        {
                            tiles[x, y] = Tile.Wall;
                            grid[x, y] = new Node(new Point(x, y), new Point(), new Point(), false);
                        }
                        else
                        {
                            tiles[x, y] = Tile.Tile;
                            grid[x, y] = new Node(new Point(x, y), new Point(), new Point(), true);
                        }
                    }
                }
            }
            else
            {
                // Each row is one line with one digit per column. int.Parse throws on a non-digit
                // character, and a line shorter than gridSize.X throws when indexed.
                for (int y = 0; y < gridSize.Y; y++)
                {
                    string line = reader.ReadLine();
                    for (int x = 0; x < gridSize.X; x++)
                    {
                        // Codes 2 to 6 are floor cells that also place something. If the same code
                        // appears several times, the start point, key, exit and boss take the last
                        // occurrence, while every code 5 adds an enemy. Unknown digits leave the
                        // tile at its default value.
                        switch (int.Parse(line[x].ToString()))
                        {
                            case 0:
                                tiles[x, y] = Tile.Tile;
                                break;
                            case 1:
                                tiles[x, y] = Tile.Wall;
                                break;
                            case 2:
                                tiles[x, y] = Tile.Tile;
                                startPoint = new Point(x, y);
                                break;
                            case 3:
                                tiles[x, y] = Tile.Tile;
                                key = new Token(TokenType.Key, new Vector2(x * TILE_SIZE, y * TILE_SIZE), gridSize.Y);
                                break;
                            case 4:
                                tiles[x, y] = Tile.Tile;
                                exit = new Point(x, y);
                                break;
                            case 5:
                                tiles[x, y] = Tile.Tile;
                                // Enemies spawn at the centre of their cell (corner plus 125),
                                // with their type chosen by the level theme.
                                if (levelTheme == LevelTheme.Goblins)
                                    CPUs.Add(new CPU(CPUType.Goblin, GetCoordinates(new Point(x, y)) + new Vector2(125), this));
                                else if (levelTheme == LevelTheme.Snakes)
                                    CPUs.Add(new CPU(CPUType.Snake, GetCoordinates(new Point(x, y)) + new Vector2(125), this));
                                else if (levelTheme == LevelTheme.Evil)
                                    CPUs.Add(new CPU(CPUType.EvilImp, GetCoordinates(new Point(x, y)) + new Vector2(125), this));
                                CPUs[CPUs.Count - 1].Level = this;
                                break;
                            case 6:
                                tiles[x, y] = Tile.Tile;
                                if (levelTheme == LevelTheme.Goblins)
                                    boss = new CPU(CPUType.Orc, GetCoordinates(new Point(x, y)) + new Vector2(125), this); 
                                else if (levelTheme == LevelTheme.Snakes)
                                    boss = new CPU(CPUType.PacMonster, GetCoordinates(new Point(x, y)) + new Vector2(125), this); 
                                else if (levelTheme == LevelTheme.Evil)
                                    boss = new CPU(CPUType.EvilWizard, GetCoordinates(new Point(x, y)) + new Vector2(125), this); 
                                boss.Level = this;
                                break;
                            default:
                                break;
                        }

                        // Walkability of the node follows the tile value just set, so start, key,
                        // exit and spawn cells are all walkable.
                        if (tiles[x, y] == Tile.Tile)
                            grid[x, y] = new Node(new Point(x, y), new Point(), new Point(), true);
                        else
                            grid[x, y] = new Node(new Point(x, y), new Point(), new Point(), false);
                    }
                }
            }
            reader.Close();

            // Built after the tiles are complete, so it covers both the generated layout and the
            // file layout.
            walls = new Rectangle[gridSize.X, gridSize.Y];
            for (int x = 0; x < gridSize.X; x++)
            {
                for (int y = 0; y < gridSize.Y; y++)
                {
                    if (tiles[x, y] == Tile.Wall)
                        walls[x, y] = new Rectangle((int)GetCoordinates(new Point(x, y)).X, (int)GetCoordinates(new Point(x, y)).Y, TILE_SIZE, TILE_SIZE);
                    else
                        walls[x, y] = new Rectangle(-1, -1, -1, -1);
                }
            }
        }

        /// <summary>
        /// Adds the player, places it on the level's start cell and restores full hitpoints. The
        /// player's imps are re-attached to this level and regrouped around the player.
        /// </summary>
        public void SpawnPlayer(Player player)
        {
            players.Add(player);
            player.Level = this;
            player.GridPosition = startPoint;
            player.Hitpoints = player.MaxHitpoints;

            foreach (CPU imp in player.Imps)
                imp.Level = this;
            for (int i = 0; i < player.Imps.Count; i++)
            {
                // Imps are spread evenly on a circle of radius TILE_SIZE around player.Position,
                // read after GridPosition is set. With 4 imps the angles are 0, 90, 180 and 270
                // degrees, giving offsets of about (250,0), (0,250), (-250,0) and (0,-250).
                player.Imps[i].Position = new Vector2((float)Math.Cos(MathHelper.ToRadians(i * (360.0f / player.Imps.Count))), (float)Math.Sin(MathHelper.ToRadians(i * (360.0f / player.Imps.Count)))) * Level.TILE_SIZE + player.Position;
                player.Imps[i].ErasePath();
                player.Imps[i].EnemyIndex = -1;
            }
        }

        /// <summary>
        /// Each call adds to the existing tokens without clearing them. Each eligible floor cell
        /// has a 1-in-12 chance of getting a token.
        /// </summary>
        public void SetTokens(bool fire, bool ice)
        {
            for (int x = 0; x < gridSize.X; x++)
            {
                for (int y = 0; y < gridSize.Y; y++)
                {
                    if (tiles[x, y] == Tile.Tile)
                    {
                        if (key != null)
                        {
                            // When a key exists, the key cell and the 3x3 block around the exit
                            // are skipped. A cell is eligible only if it differs from the exit by
                            // more than 1 in x or in y.
                            if ((x != key.GridPosition.X || y != key.GridPosition.Y) && (x != exit.X || y != exit.Y) && (Math.Abs(x - exit.X) > 1 || Math.Abs(y - exit.Y) > 1))
                            {
                                // spawn frequency
                                if (Game1.random.Next(12) == 0)
                                {
                                    // Rolls 0 to 47 (48 of 50) give gold. 48 gives a fire diamond
                                    // and 49 an ice diamond, but only when the matching flag is
                                    // true; otherwise that roll adds nothing.
                                    switch (Game1.random.Next(50))
                                    {
                                        // gold
                                        case 0:
                                        case 1:
                                        case 2:
                                        case 3:
                                        case 4:
                                        case 5:
                                        case 6:
                                        case 7:
                                        case 8:
                                        case 9:
                                        case 10:
                                        case 11:
                                        case 12:
                                        case 13:
                                        case 14:
                                        case 15:
                                        case 16:
                                        case 17:
                                        case 18:
                                        case 19:
                                        case 20:
                                        case 21:
                                        case 22:
                                        case 23:
                                        case 24:
                                        case 25:
                                        case 26:
                                        case 27:
                                        case 28:
                                        case 29:
                                        case 30:
                                        case 31:
                                        case 32:
                                        case 33:
                                        case 34:
                                        case 35:
                                        case 36:
                                        case 37:
                                        case 38:
                                        case 39:
                                        case 40:
                                        case 41:
                                        case 42:
                                        case 43:
                                        case 44:
                                        case 45:
                                        case 46:
                                        case 47:
                                            tokens.Add(new Token(TokenType.Gold, GetCoordinates(new Point(x, y)), gridSize.Y));
                                            break;
                                        // fire diamond
                                        case 48:
                                            if (fire)
                                                tokens.Add(new Token(TokenType.FireDiamond, GetCoordinates(new Point(x, y)), gridSize.Y));
                                            break;
                                        // ice diamond
                                        case 49:
                                            if (ice)
                                                tokens.Add(new Token(TokenType.IceDiamond, GetCoordinates(new Point(x, y)), gridSize.Y));
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // spawn frequency
                            if (Game1.random.Next(12) == 0 && (x != exit.X || y != exit.Y))
                            {
                                // Without a key, only the exit cell itself is excluded, so tokens
                                // can appear right next to the trap door. The same 1-in-12 and
                                // 48/1/1 odds apply.
                                switch (Game1.random.Next(50))
                                {
                                    // gold
                                    case 0:
                                    case 1:
                                    case 2:
                                    case 3:
                                    case 4:
                                    case 5:
                                    case 6:
                                    case 7:
                                    case 8:
                                    case 9:
                                    case 10:
                                    case 11:
                                    case 12:
                                    case 13:
                                    case 14:
                                    case 15:
                                    case 16:
                                    case 17:
                                    case 18:
                                    case 19:
                                    case 20:
                                    case 21:
                                    case 22:
                                    case 23:
                                    case 24:
                                    case 25:
                                    case 26:
                                    case 27:
                                    case 28:
                                    case 29:
                                    case 30:
                                    case 31:
                                    case 32:
                                    case 33:
                                    case 34:
                                    case 35:
                                    case 36:
                                    case 37:
                                    case 38:
                                    case 39:
                                    case 40:
                                    case 41:
                                    case 42:
                                    case 43:
                                    case 44:
                                    case 45:
                                    case 46:
                                    case 47:
                                        tokens.Add(new Token(TokenType.Gold, GetCoordinates(new Point(x, y)), gridSize.Y));
                                        break;
                                    // fire diamond
                                    case 48:
                                        if (fire)
                                            tokens.Add(new Token(TokenType.FireDiamond, GetCoordinates(new Point(x, y)), gridSize.Y));
                                        break;
                                    // ice diamond
                                    case 49:
                                        if (ice)
                                            tokens.Add(new Token(TokenType.IceDiamond, GetCoordinates(new Point(x, y)), gridSize.Y));
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the top-left pixel of a cell; the rest of this class adds 125 to reach the cell
        /// centre. For example, (3,2) maps to (750,500).
        /// </summary>
        public static Vector2 GetCoordinates(Point position)
        {
            return new Vector2(position.X, position.Y) * Level.TILE_SIZE;
        }

        /// <summary>
        /// Divides by TILE_SIZE and truncates toward zero. For example, (620,260) maps to (2,1),
        /// and (-10,0) also maps to (0,0).
        /// </summary>
        public static Point GetCoordinates(Vector2 position)
        {
            return new Point((int)(position.X / Level.TILE_SIZE), (int)(position.Y / Level.TILE_SIZE));
        }
    }
}
