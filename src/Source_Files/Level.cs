/*
 * Builds a random floor plan by recursively splitting one 40 by 40 area through Room.Split, then
 * turns it into the line-based text format that World reads. The constructor runs the split once,
 * which fills the leaf room list and keeps the resulting tree. Print walks that tree: first the
 * outer border walls and floor, then a start line, then the wall segments around every hall
 * opening between sibling areas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace Alvorix
{
  public class Level
  {
    /// <summary>
    /// Root of the split tree. Print casts it to Node. With a 40 by 40 area the split chance in
    /// Room.Split is 3.2, above any NextDouble result, so the root always divides.
    /// </summary>
    private Split levelStructure;

    public List<Room> Rooms { get { return rooms; } }

    /// <summary>
    /// Leaf rooms in the order Room.Split reaches them. World.RandomPosition picks spawn points
    /// from this list.
    /// </summary>
    readonly List<Room> rooms = new List<Room>();

    //Maakt een level aan
    public Level()
    {
      BuildupLevel();
    }

    public Vector4 Dimensions { get; private set; }

    //Maakt het level op basis van de gegeven waarden.
    private void BuildupLevel()
    {
      // Read as X, Y, Width, Height, so the area spans -2 to 38 on both axes.
      Dimensions = new Vector4(-2, -2, 40, 40);

      Room baseRoom = new Room(Dimensions.X, Dimensions.Y, Dimensions.Z, Dimensions.W);

      // The first cut direction is a coin flip, and deeper levels alternate. The same rooms list
      // goes through every recursion, so each undivided room is added to it.
      levelStructure = baseRoom.Split(Room.Random.NextDouble() < 0.5, rooms);
    }

    //geeft een string terug op basis van de situatie die aangeroepen wordt.
    public string Print()
    {
      // Output order: the outer walls and wood floor of the whole area, then a start line read as
      // position (0.5, 0.5) and direction (1.5, 1.5), then the hall walls.
      return ((Node)levelStructure).Borders.Print() + "s,0.5,0.5,1.5,1.5\n" + Print(levelStructure);
    }

    //Maakt wanneer terminal is aangeroepen en de overloop is met de meegegeven splits.
    private string Print(Split split)
    {
      string s = "";
      // Undivided rooms add no lines of their own. The root's floor covers them, and their walls
      // come from the outer border and the halls of their ancestors.
      if (split is Terminal)
      {
      }
      else if(split is Node)
      {
        var node = (Node)split;
        var h = node.Hall;
        { 
          // For a horizontal node the gap runs vertically between the left and right halves. Each
          // gap edge gets a wall from the hall up to the area's top and from the hall down to its
          // bottom, plus caps across the gap at both hall ends. Example: Borders Y 0, height 10,
          // hall Y 4, height 0.8 gives edge walls over 0 to 4 and 4.8 to 10, with caps at 4 and
          // 4.8.
          if(node.IsHorizontal)
          {
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X, h.Y, h.X, node.Borders.Y);
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X + h.Width, h.Y, h.X + h.Width, node.Borders.Y);
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X, h.Y, h.X + h.Width, h.Y);
            var bbottomside = node.Borders.Y + node.Borders.Height;
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X, h.Y + h.Height, h.X,     bbottomside);
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X + h.Width, h.Y + h.Height,     h.X + h.Width, bbottomside);
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X, h.Y + h.Height, h.X + h.Width, h.Y + h.Height);
          }
          else
          {
            // Same construction rotated: wall runs along the gap from the hall to the area's left
            // and right edges, with caps across the gap at both hall ends.
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X, h.Y, node.Borders.X, h.Y);
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X, h.Y + h.Height, node.Borders.X, h.Y + h.Height);
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X, h.Y + h.Height, h.X, h.Y);
            var nbright = node.Borders.X + node.Borders.Width;
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X + h.Width, h.Y, nbright, h.Y);
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X + h.Width, h.Y + h.Height, nbright, h.Y + h.Height);
            s += String.Format(CultureInfo.InvariantCulture, "w,{0},{1},{2},{3},wall\n", h.X + h.Width, h.Y + h.Height, h.X + h.Width, h.Y);
          }

          // Recursing into both halves appends deeper hall walls after this node's.
          s += Print(node.Room1);
          s += Print(node.Room2); 
        }
      }
      return s;
    }
  }
}
