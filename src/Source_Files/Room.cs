/*
 * Holds an axis-aligned rectangle and recursively divides it into a binary tree of areas joined by
 * narrow halls, collecting the rectangles that stay undivided. Each Split call randomly picks the
 * cut position, gap width and hall, recurses into both halves with the other orientation, and
 * returns a Node describing the cut. Print writes a rectangle's four edges as walls and its area
 * as a wood floor, in the text format World reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Alvorix
{
  public class Room
  {
    //Initialiseer de waarden.
    public Room(float x, float y, float width, float height)
    {
      Width = width;
      Height = height;
      X = x;
      Y = y;
    }

    //Hoe breed de kamer is.
    public float Width { get; set; }
    //Hoe hoog de kamer is.
    public float Height { get; set; }
    //Meting vanaf de linkerkant van het scherm in z richting.
    public float X { get; set; }
    //Meting vanaf de bovenrand van het scherm in x-richting.
    public float Y { get; set; }

    public Split Split(bool horizontal, List<Room> rooms)
    {
      // Fraction of the remaining length given to r1, between 0.4 and 0.6; r2 gets the rest.
      var splitSize = 0.4f + 0.2f * (float)Random.NextDouble();
      // Width of the gap between the halves, between 0.1 and 0.4 units; the hall sits in it.
      var hallSize = 0.1f + 0.3f * (float)Random.NextDouble();

      // Larger rooms split more often, with chance 0.04 times (Width + Height). So 40 by 40 always
      // splits (3.2 exceeds any NextDouble), while 5 by 5 splits 40 percent of the time.
      if (Random.NextDouble() < 0.04 * (Width + Height))
      {
        Room r2, r1, hall;
        // A room no larger than 6 on both sides never splits, even when the chance above succeeds,
        // which ends the recursion.
        if (Width > 6 || Height > 6)
        {
          if (horizontal)
          {
            // Example: Width 40, hallSize 0.2, splitSize 0.5 gives subWidth 19.9. So r1 covers X
            // to X+19.9, the gap runs X+19.9 to X+20.1, and r2 is 19.9 wide from X+20.1.
            var subWidth = (Width - hallSize) * splitSize;

            r1 = new Room(X, Y, subWidth, Height);

            r2 = new Room(X + subWidth + hallSize, Y, (Width - hallSize) * (1 - splitSize), Height);

            // The hall fills the gap in X, starts at a random height inside the room and is 0.5 to
            // 1 unit tall.
            hall = new Room(X + subWidth, Y + (float)Random.NextDouble() * Height, hallSize, 0.5f + 0.5f * (float)Random.NextDouble());

            // r2 is split before r1, so r2's leaves enter the rooms list first. Room1 holds r2's
            // subtree and Room2 holds r1's.
            var node1 = r2.Split(!horizontal, rooms);
            var node2 = r1.Split(!horizontal, rooms);
            return new Node()
            {
              IsHorizontal = true,
              Room1 = node1,
              Room2 = node2,
              Hall = hall,
              Borders = this
            };
          }
          else
          {
            var subHeight = (Height - hallSize) * splitSize;

            r1 = new Room(X, Y, Width, subHeight);

            r2 = new Room(X, Y + subHeight + hallSize, Width, (Height - hallSize) * (1 - splitSize));

            hall = new Room(X + (float)Random.NextDouble() * Width, Y + subHeight, 0.5f + 0.5f * (float)Random.NextDouble(), hallSize);

            var node1 = r2.Split(!horizontal, rooms);
            var node2 = r1.Split(!horizontal, rooms);
            return new Node()
            {
              IsHorizontal = false,
              Room1 = node1,
              Room2 = node2,
              Hall = hall,
              Borders = this
            };
          }
        }
      }

      // Reached when the room is not split: it becomes a leaf in the rooms list, and a Terminal
      // result ends this branch.
      rooms.Add(this);
      return default(Terminal);
    }


    public string Print()
    {
      var res = "";
      res += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", X,         Y,          X + Width, Y);
      res += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", X,         Y,          X,         Y + Height);
      res += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", X + Width, Y,          X + Width, Y + Height);
      res += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", X,         Y + Height, X + Width, Y + Height);
      // The floor spans the whole rectangle, from the top-left to the bottom-right corner.
      res += String.Format(CultureInfo.InvariantCulture, "f,{0},{1},{2},{3},wood\n", X,         Y,          X + Width, Y + Height);

      return res;
    }

    /// <summary>
    /// Shared by all rooms and by Level.BuildupLevel, so every random choice during generation
    /// comes from one sequence.
    /// </summary>
    public static readonly Random Random = new Random();
  }
}
