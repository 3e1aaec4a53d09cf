using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// A tile of a TileManager grid.
    /// </summary>
    public interface ITile
    {
        /// <summary>
        /// Called when the grid has moved and the tile now stands for a new square of the world
        /// </summary>
        void Shifted();
    }

    /// <summary>
    /// Keeps a grid of gridWidth by gridHeight tiles of tileSize centred on a moving point, so that a few
    /// tiles can cover an endless world. When the grid moves, the tiles that fall off one side are
    /// reused on the other side (and told so through Shifted); the others keep standing for the same squares.
    /// </summary>
    /// <typeparam name="T">The tile type</typeparam>
    public class TileManager<T> where T : ITile, new()
    {
        public float tileSize;
        public int gridWidth;
        public int gridHeight;

        /// <summary>
        /// tiles[x, y] stands for every world square (column, row) with column = x and row = y modulo the grid size
        /// </summary>
        private T[,] tiles;
        private List<T> allTiles;

        /// <summary>
        /// The world square (column, row) of the grid's top left tile
        /// </summary>
        private int gridColumn;
        private int gridRow;

        /// <summary>
        /// The world position of the top left corner of the grid
        /// </summary>
        public Vector2 GridPosition
        {
            get
            {
                return new Vector2(gridColumn * tileSize, gridRow * tileSize);
            }
        }

        /// <summary>
        /// Makes the tiles of the grid, which starts with its top left corner at the world origin
        /// </summary>
        public TileManager(float tileSize, int gridWidth, int gridHeight)
        {
            this.tileSize = tileSize;
            this.gridWidth = gridWidth;
            this.gridHeight = gridHeight;

            // The first index is the column and the second the row.
            tiles = new T[gridWidth, gridHeight];
            allTiles = new List<T>(gridWidth * gridHeight);
            for (int y = 0; y < gridHeight; y++)
            {
                for (int x = 0; x < gridWidth; x++)
                {
                    tiles[x, y] = new T();
                    allTiles.Add(tiles[x, y]);
                }
            }
        }

        /// <summary>
        /// Every tile of the grid
        /// </summary>
        public List<T> GetAllTiles()
        {
            return allTiles;
        }

        /// <summary>
        /// The tile at a place of the grid, counted from the top left tile
        /// </summary>
        public T GetTileAt(int x, int y)
        {
            // For example, with gridWidth 5 and gridColumn 7, x = 0 is column 7, which lands in
            // tiles[2, ...].
            return tiles[Wrap(gridColumn + x, gridWidth), Wrap(gridRow + y, gridHeight)];
        }

        /// <summary>
        /// Moves the grid so that its middle tile holds the given point. The tiles that come to stand
        /// for squares that were outside the grid before are told they have shifted.
        /// </summary>
        public void UpdateTileLocations(Vector2 center)
        {
            // Floor, not the cast alone, so -0.5 tiles rounds to -1, not 0. For example, tileSize
            // 10, center.X 37 and gridWidth 5 give 3 - 2 = 1. Columns 1 to 5 are covered, with
            // column 3 in the middle. For an even width the middle is the right of the two middle
            // tiles.
            int newColumn = (int)Math.Floor(center.X / tileSize) - gridWidth / 2;
            int newRow = (int)Math.Floor(center.Y / tileSize) - gridHeight / 2;

            if (newColumn == gridColumn && newRow == gridRow)
                return;

            for (int x = 0; x < gridWidth; x++)
            {
                for (int y = 0; y < gridHeight; y++)
                {
                    int column = newColumn + x;
                    int row = newRow + y;
                    // The old and new ranges are each gridWidth by gridHeight consecutive squares,
                    // so every tile slot is reached once. A square kept from the old grid keeps
                    // its slot and is not shifted. A jump larger than the grid shifts every tile.
                    bool wasInGrid = column >= gridColumn && column < gridColumn + gridWidth
                        && row >= gridRow && row < gridRow + gridHeight;
                    if (!wasInGrid)
                    {
                        // This runs before gridColumn and gridRow change, so GridPosition inside
                        // Shifted is still the old one.
                        tiles[Wrap(column, gridWidth), Wrap(row, gridHeight)].Shifted();
                    }
                }
            }

            gridColumn = newColumn;
            gridRow = newRow;
        }

        /// <summary>
        /// A positive remainder, so that negative squares wrap around the grid too
        /// </summary>
        private static int Wrap(int value, int size)
        {
            // In C#, % keeps the sign of value: -1 % 5 is -1, which becomes 4.
            int result = value % size;
            return result < 0 ? result + size : result;
        }
    }
}
