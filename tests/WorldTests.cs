/*
 * Checks World against a generated Level and against the level file: room bounds, spawn points,
 * start values, file parsing, circle-against-wall contacts and line-of-sight rays.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Alvorix
{
    public class WorldTests
    {
        /// <summary>
        /// The relative path is resolved against the test run's working directory, and GameTests
        /// reads the same file.
        /// </summary>
        public const string LevelFile = "level.txt";

        [Fact]
        public void RandomLevelKeepsRoomsInsideAndStartsFromItsStartLine()
        {
            var level = new Level();
            var world = new World(level);
            var d = level.Dimensions;

            Assert.NotEmpty(level.Rooms);
            // Dimensions is read as origin (X, Y) plus size (Z, W), and the 0.001 margin allows
            // for float rounding at the far edges.
            Assert.All(level.Rooms, r => Assert.True(r.X >= d.X && r.Y >= d.Y && r.X + r.Width <= d.X + d.Z + 0.001f && r.Y + r.Height <= d.Y + d.W + 0.001f));
            var p = world.RandomPosition();
            // Bounds are inclusive, so a point lying on a room's edge still counts.
            Assert.Contains(level.Rooms, r => p.X >= r.X && p.X <= r.X + r.Width && p.Y >= r.Y && p.Y <= r.Y + r.Height);
            Assert.Equal(new Vector2(0.5f, 0.5f), world.StartPosition);
            Assert.Equal(new Vector2(1.5f, 1.5f), world.StartDirection);
        }

        [Fact]
        public void LevelFileIsReadAndAnUnknownLineThrows()
        {
            var world = new World(LevelFile);

            Assert.Equal(new Vector2(2, 2), world.StartPosition);
            Assert.Equal(new Vector2(1, 0), world.StartDirection);
            Assert.True(world.RayHit(new Vector2(2, 2), new Vector2(10, 2)));

            var bad = Path.GetTempFileName();
            // A line is chosen by its first field, and "x" has no meaning. Assert.Throws passes
            // only for exactly Exception, so a subclass would fail it.
            File.WriteAllText(bad, "w,0,0,1,0,wall\nx,1,2\n");
            Assert.Throws<Exception>(() => new World(bad));
            File.Delete(bad);
        }

        [Fact]
        public void WallsAreFoundNearAndAcrossButNotInTheOpen()
        {
            var world = new World(LevelFile);
            Vector2 normal;
            float depth;

            // on either side of the wall at x = 8 its normal points away from it
            Assert.True(world.Intersects(new Vector2(8.1f, 2), 0.2f, out normal, out depth));
            Assert.Equal(new Vector2(1, 0), normal);
            Assert.Equal(0.1f, depth, 4);
            Assert.True(world.Intersects(new Vector2(7.95f, 2), 0.2f, out normal, out depth));
            Assert.Equal(new Vector2(-1, 0), normal);
            Assert.Equal(0.15f, depth, 4);

            // past the end of the wall at x = 8 its corner pushes back
            Assert.True(world.Intersects(new Vector2(8, 4.1f), 0.2f, out normal, out depth));
            Assert.Equal(0, normal.X, 4);
            Assert.Equal(1, normal.Y, 4);
            Assert.Equal(0.1f, depth, 4);

            // Nothing lies within 0.2 of (15,15), and the ray along y = 6 crosses no wall.
            Assert.False(world.Intersects(new Vector2(15, 15), 0.2f, out normal, out depth));
            Assert.False(world.RayHit(new Vector2(2, 6), new Vector2(10, 6)));
        }
    }
}
