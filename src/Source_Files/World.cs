/*
 * Loads level geometry from line-based text, taken either from a file or from a generated Level's
 * Print output, and uses it for rendering, collision and line-of-sight tests. Parsing fills wall
 * and floor segment lists and a start position. LoadContent then turns those segments into one
 * vertex and index buffer grouped by texture, and Draw renders each group followed by the enemies.
 * The same wall list backs the circle collision in Intersects and the segment test in RayHit.
 * Enemies added before LoadContent are initialized there; those added after it are initialized on
 * arrival.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Globalization;

namespace Alvorix
{
  public class World
  {
    #region Textured Geometry

    //De data die opgeslagen wordt in een plane
    private class Plane
    {
      /// <summary>
      /// 2D coordinates on the ground plane; the second component becomes the 3D Z axis in
      /// LoadContent.
      /// </summary>
      public Vector2 Start { get; set; }
      public Vector2 End { get; set; }
      /// <summary>
      /// Content name of the texture; planes with equal names share one draw batch.
      /// </summary>
      public string Material { get; set; }

    }

    //Een struct die en plane eigenschappen opslaat in 3d ruimte
    private struct Plane3D
    {
      /// <summary>
      /// Copied into each of the plane's vertices as the vertex normal when the buffers are built.
      /// </summary>
      public Vector3 Normal;
      public Vector3 Tangent;
      public VertexPositionTexture[] Vertices;
      public string Material;
    }

    //De list waarin alle walls worden opgeslagen die word gelezen
    private List<Plane> walls = new List<Plane>();

    //De list waarin alle floors worden opgeslagen die word gelezen
    private List<Plane> floors = new List<Plane>();


    //Data die word opgeslagen bij het geometrie van het level
    private class StaticGeometry
    {
      /// <summary>
      /// First index of this batch in the shared index buffer and the number of indices that
      /// follow, always a multiple of 6.
      /// </summary>
      public int indexOffset;
      public int indexCount;
      public Texture2D texture;
    }

    private List<StaticGeometry> geometry = new List<StaticGeometry>();

    private GraphicsDevice graphics;
    private ContentManager content;
    private VertexBuffer vertices;
    private IndexBuffer indices;
    private BasicEffect shader;

    #endregion

    #region General Properties
    // The list with all enemies
    public List<Enemy> Enemies
    {
      get
      {
        return enemies;
      }
    }
    // List for all managed enemies
    private List<Enemy> enemies = new List<Enemy>();
    // Whether the world has been fully initialized.
    public bool IsLoaded { get; private set; }
    /// <summary>
    /// Handed to each enemy on Update and Draw.
    /// </summary>
    public Player Player { get; set; }
    #endregion

    /// <summary>
    /// X, Y, Width, Height of the level area; only the Level constructor sets it.
    /// </summary>
    public Vector4 Dimensions { get; set; }
    public Vector2 StartPosition { get; private set; }
    public Vector2 StartDirection { get; private set; }

    //een parameter constructor
    public World(string filename)
    {
      // Blank lines are dropped before parsing. Every other line must be a // comment or a w, f or
      // s record.
      Array.ForEach((from w in File.ReadAllLines(filename) where !String.IsNullOrWhiteSpace(w) select w).ToArray(), ReadLine);
    }

    public World(Level level)
    {
      // Keeping the Level lets RandomPosition pick from its leaf rooms.
      this.level = level;
      Dimensions = level.Dimensions;
      // The Level's text is parsed exactly like a file's lines.
      var lines = level.Print().Split('\n');
      Array.ForEach((from w in lines where !String.IsNullOrWhiteSpace(w) select w).ToArray(), ReadLine);
    }

    //Lees de lijn uit en kijk wat voor lijn hij heeft en roep een methoden aan op basis van wat uit de text document komt
    private void ReadLine(string line)
    {
      // Fields are split on commas and trimmed, so "w, 1, 2, 3, 4, wall" parses the same as the
      // version without spaces.
      var splits = line.Split(',');
      var words = (from w in splits
                   select w.Trim()).ToArray();

      // Only the first field is checked, so a line starting with // is skipped even if it contains
      // commas.
      if (words[0].StartsWith("//"))
      {
        // Commented out, ignore.
        return;
      }

      switch(words[0])
      {
          //Wanneer hij in de text document w vind roepen wij deze methode aan
        case "w":
          ReadWall(words);
          break;
          //Wanneer hij in de text document f vind roepen wij deze methode aan
        case "f":
          ReadFloor(words);
          break;
        case "s":
          // Hij roept de method aan
          ReadStartPosition(words);
          break;
        default:
          // Any unknown record type aborts loading with an exception.
          throw new Exception("Snap ik niet");
      }
    }

    private void ReadStartPosition(string[] words)
    {
      // Expects s,x,y,dx,dy. The direction is stored as given, without normalizing.
      StartPosition = new Vector2(ParseFloat(words[1]), ParseFloat(words[2]));
      StartDirection = new Vector2(ParseFloat(words[3]), ParseFloat(words[4]));
    }

    //Retourneerd de wall punten en voegt deze wall toe aan de wall list
    private void ReadWall(string[] words)
    {
      // Expects w,x1,y1,x2,y2,material; extra fields are ignored.
      Plane wall = new Plane();
      wall.Start = new Vector2(ParseFloat(words[1]), ParseFloat(words[2]));
      wall.End = new Vector2(ParseFloat(words[3]), ParseFloat(words[4]));
      wall.Material = words[5];
      walls.Add(wall);
    }

    /// <summary>
    /// Same layout as a wall; the two points are opposite corners of an axis-aligned floor
    /// rectangle.
    /// </summary>
    private void ReadFloor(string[] words)
    {
      Plane floor = new Plane();
      floor.Start = new Vector2(ParseFloat(words[1]), ParseFloat(words[2]));
      floor.End = new Vector2(ParseFloat(words[3]), ParseFloat(words[4]));
      floor.Material = words[5];
      floors.Add(floor);
    }

    private float ParseFloat(string str)
    {
      // Invariant culture requires a decimal point whatever the system locale, matching how Level
      // and Room format their numbers.
      return Single.Parse(str, CultureInfo.InvariantCulture);
    }

    public void LoadContent(GraphicsDevice graphics, ContentManager contentManager)
    {
      // The device and content manager are kept so AddEnemy can initialize enemies added later.
      this.graphics = graphics;
      this.content = contentManager;
      this.shader = new BasicEffect(graphics);
      // Textures only, no lighting, so the normals built below do not change shading.
      shader.TextureEnabled = true;
      shader.LightingEnabled = false;

      var planes = new List<Plane3D>();

      //Krijgt zijn begin en eindpunten en maakt een vertex op basis van de positie en de texture coordinate
      foreach (var wall in walls)
      {
        var plane = new Plane3D();

        // Unit direction along the wall, used for texture coordinates, tangent and normal.
        var dir = wall.End - wall.Start;
        dir.Normalize();

        plane.Vertices = new VertexPositionTexture[4];

        // Projecting both endpoints on the wall direction gives U values whose difference equals
        // the wall length, so the texture repeats once per world unit. A wall from (0,0) to (3,0)
        // gets U from 0 to 3.
        var startX = Vector2.Dot(dir, wall.Start);
        var endX = Vector2.Dot(dir, wall.End);

        // Walls are one unit tall. Vertices 0 and 3 sit on the floor with V 1, and vertices 1 and
        // 2 at the top with V 0, so the image stands upright.
        plane.Vertices[0] = new VertexPositionTexture(new Vector3(wall.Start.X, 0, wall.Start.Y), new Vector2(startX, 1));
        plane.Vertices[1] = new VertexPositionTexture(new Vector3(wall.Start.X, 1, wall.Start.Y), new Vector2(startX, 0));
        plane.Vertices[2] = new VertexPositionTexture(new Vector3(wall.End.X, 1, wall.End.Y), new Vector2(endX, 0));
        plane.Vertices[3] = new VertexPositionTexture(new Vector3(wall.End.X, 0, wall.End.Y), new Vector2(endX, 1));

        plane.Tangent = new Vector3(dir.X, 0, dir.Y);
        // The wall direction turned a quarter turn in the ground plane.
        plane.Normal = new Vector3(-dir.Y, 0, dir.X);

        plane.Material = wall.Material;

        planes.Add(plane);
      }

      foreach (var floor in floors)
      {
        var plane = new Plane3D();

        plane.Vertices = new VertexPositionTexture[4];

        // Floor UVs are the world X and Z coordinates, so the texture tiles once per unit and
        // lines up across neighbouring floors.
        plane.Vertices[0] = new VertexPositionTexture(new Vector3(floor.Start.X, 0, floor.Start.Y), new Vector2(Vector2.Dot(Vector2.UnitX, floor.Start), Vector2.Dot(Vector2.UnitY, floor.Start)));
        plane.Vertices[1] = new VertexPositionTexture(new Vector3(floor.Start.X, 0, floor.End.Y), new Vector2(Vector2.Dot(Vector2.UnitX, floor.Start), Vector2.Dot(Vector2.UnitY, floor.End)));
        plane.Vertices[2] = new VertexPositionTexture(new Vector3(floor.End.X, 0, floor.End.Y), new Vector2(Vector2.Dot(Vector2.UnitX, floor.End), Vector2.Dot(Vector2.UnitY, floor.End)));
        plane.Vertices[3] = new VertexPositionTexture(new Vector3(floor.End.X, 0, floor.Start.Y), new Vector2(Vector2.Dot(Vector2.UnitX, floor.End), Vector2.Dot(Vector2.UnitY, floor.Start)));

        plane.Tangent = Vector3.UnitZ;
        plane.Normal = Vector3.UnitY;

        plane.Material = floor.Material;

        planes.Add(plane);
      }

      // Each plane needs 4 vertices and 6 indices. 32-bit indices allow more vertices than 16-bit
      // ones can address.
      indices = new IndexBuffer(graphics, IndexElementSize.ThirtyTwoBits, planes.Count * 6, BufferUsage.None);

      vertices = new VertexBuffer(graphics, VertexPositionNormalTexture.VertexDeclaration, planes.Count * 4, BufferUsage.None);

      var vs = new VertexPositionNormalTexture[vertices.VertexCount];
      var inds = new int[indices.IndexCount];

      int verts = 0;
      int inIndices = 0;
      string previousMaterial = null;
      StaticGeometry currentBatch = null;
      // Sorting by material makes planes with the same texture contiguous, so each texture becomes
      // one batch. Materials wall, wood, wall give a wall batch at offset 0 with 12 indices and a
      // wood batch at offset 12 with 6.
      foreach (var plane in planes.OrderBy(p => p.Material))
      {
        //Voor het renderen van de 3d ruimte
        if (previousMaterial != plane.Material)
        {
          currentBatch = new StaticGeometry();
          // The material name is loaded as a texture through the content manager, once per batch.
          currentBatch.texture = contentManager.Load<Texture2D>(plane.Material);

          currentBatch.indexOffset = inIndices;
          currentBatch.indexCount = 0;
          geometry.Add(currentBatch);

          previousMaterial = plane.Material;
        }

        for (int i = 0; i < 4; i++)
        {
          vs[verts++] = new VertexPositionNormalTexture(plane.Vertices[i].Position, plane.Normal, plane.Vertices[i].TextureCoordinate);
        }

        // Two triangles per quad, 0-1-2 and 0-2-3, indexing the four vertices just written.
        inds[inIndices++] = verts - 4;
        inds[inIndices++] = verts - 3;
        inds[inIndices++] = verts - 2;
        inds[inIndices++] = verts - 4;
        inds[inIndices++] = verts - 2;
        inds[inIndices++] = verts - 1;

        currentBatch.indexCount += 6;
      }

      vertices.SetData(vs);
      indices.SetData(inds);

      // Set before the enemy loop; AddEnemy checks it to initialize later enemies right away.
      IsLoaded = true;

      // Genereren van de enemies
      foreach (var enemy in enemies)
      {
        // Enemies added before loading were skipped by AddEnemy and are initialized here.
        enemy.Initialize(graphics, content);
      }
    }

    public void Draw(GameTime gameTime, GraphicsDevice graphics, Matrix projection, Matrix view, Matrix world)
    {
      //Voor een redelijke snelheid
      graphics.BlendState = BlendState.Opaque;
      graphics.DepthStencilState = DepthStencilState.Default;
      // No culling, so walls show from both sides whatever their vertex order.
      graphics.RasterizerState = RasterizerState.CullNone;

      graphics.SetVertexBuffer(vertices);
      graphics.Indices = indices;

      shader.World = world;
      shader.View = view;
      shader.Projection = projection;

      foreach (var geo in geometry)
      {
        shader.Texture = geo.texture;

        // Applied after the texture is set, so each batch draws with its own texture.
        shader.CurrentTechnique.Passes[0].Apply();

        // Wrap addressing is needed because wall and floor UVs run beyond 0 to 1 for tiling.
        graphics.SamplerStates[0] = SamplerState.AnisotropicWrap;

        // Draws this batch's slice of the index buffer; indexCount / 3 is its triangle count.
        graphics.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertices.VertexCount, geo.indexOffset, geo.indexCount / 3);
      }


      foreach (var m in enemies)
      {
        // Enemies are drawn after the level geometry.
        m.Draw(gameTime, this.Player);
      }
    }

    // Deze method checked het intersecten van de wereld en geeft een bool terug
    public bool Intersects(Vector2 position, float radius, out Vector2 normal, out float depth)
    {
      // Starts below zero so any hit replaces it, since a hit's depth is always positive. With no
      // hit, depth stays -1 and the normal stays zero.
      float deepest = -1;
      Vector2 correctNormal = Vector2.Zero;

      float d;
      Vector2 n;

      // Doorzoek de lijsten voor de walls witch die hit hebben
      foreach (var wall in walls)
      {
        // Only the deepest penetration is reported: depths 0.1 and 0.3 from two walls return 0.3
        // with that wall's normal.
        if (Intersects(wall, position, radius, out n, out d) && d > deepest)
        {
          deepest = d;
          correctNormal = n;
        }
      }

      depth = deepest;
      normal = correctNormal;

      return deepest >= 0;
    }

    /// <summary>
    /// Tests a circle against one wall segment. On a hit, normal points from the wall toward the
    /// circle centre and depth is radius minus distance.
    /// </summary>
    private bool Intersects(Plane wall, Vector2 position, float radius, out Vector2 normal, out float depth)
    {

      depth = 0;
      normal = Vector2.Zero;

      var closestPoint = CalculateClosestPointOnLine(wall.Start, wall.End, position);

      var dir = closestPoint - position;

      // Quick reject: even the infinite line through the wall is out of reach.
      if (dir.LengthSquared() >= radius * radius)
      {
        return false;
      }

      // Als het de corner is raakt dan met de correcte normaal
      if (!IsPointOnLine(wall.Start, wall.End, closestPoint.X, closestPoint.Y))
      {
        // The foot of the perpendicular lies outside the segment, so only the nearer endpoint can
        // touch the circle.
        var closest = Vector2.DistanceSquared(wall.Start, position) < Vector2.DistanceSquared(wall.End, position) ? wall.Start : wall.End;

        var distance = Vector2.Distance(closest, position);

        if (distance >= radius)
        {
          return false;
        }

        // The corner normal points from that endpoint to the circle centre.
        normal = Vector2.Normalize(position - closest);

        depth = radius - distance;

        return true;
      }

      // Perpendicular to the wall direction: for a wall from (0,0) to (4,0) this is (0,-1).
      normal = Vector2.Normalize(new Vector2(wall.End.Y - wall.Start.Y, wall.Start.X - wall.End.X));

      // Flips the normal to face the circle. With centre (2,0.3) and radius 0.5 the dot is -0.3,
      // giving (0,1) and depth 0.2.
      if (Vector2.Dot(position - closestPoint, normal) < 0)
      {
        normal = normal * -1;
      }

      depth = radius - (closestPoint - position).Length();

      return true;
    }

    /// <summary>
    /// Writes the wall line as a x + b y = c and the perpendicular through p as -b x + a y = d,
    /// then solves the pair by Cramer's rule; e is the squared wall length.
    /// </summary>
    private Vector2 CalculateClosestPointOnLine(Vector2 from, Vector2 to, Vector2 p)
    {
      double a = (to.Y - from.Y);
      double b = (from.X - to.X);
      double c = (a * from.X + b * from.Y);
      double d = (-b * p.X + a * p.Y);
      double e = (a * a + b * b);

      // A zero-length wall defines no line, so p itself is returned.
      if (Math.Abs(e) > 0.000001)
        return new Vector2((float)((a * c - b * d) / e), (float)((a * d + b * c) / e));

      return p;
    }

    /// <summary>
    /// Bounding-box test. For a point already on the wall's line, it tells whether the point lies
    /// between the endpoints.
    /// </summary>
    private static bool IsPointOnLine(Vector2 a, Vector2 b, float x, float y)
    {
      return x >= Math.Min(a.X, b.X) && x <= Math.Max(a.X, b.X) && y >= Math.Min(a.Y, b.Y) && y <= Math.Max(a.Y, b.Y);
    }

    /// <summary>
    /// Returns whether segment a-b crosses segment c-d by solving a + t M = c + u N with 2D cross
    /// products.
    /// </summary>
    private bool TestLineLineIntersection(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
    {
      var M = b - a;
      var N = d - c;

      var D = M.X * N.Y - M.Y * N.X;

      // Parallel or nearly parallel segments count as not crossing, overlapping ones included.
      if (Math.Abs(D) < 0.0001f)
      {
        return false;
      }

      var I = c - a;

      var t = (I.X * N.Y - I.Y * N.X) / D;

      // t and u must both lie in 0 to 1 so the crossing falls within both segments; touching at an
      // end counts.
      if (t < 0 || t > 1)
      {
        return false;
      }

      var u = (I.X * M.Y - I.Y * M.X) / D;

      if (u < 0 || u > 1)
      {
        return false;
      }

      return true;
    }

    public void Update(GameTime gameTime)
    {

      //Updaten van de enemies
      foreach (var enemy in Enemies)
      {
        // Each enemy receives this world and the player.
        enemy.Update(gameTime, this, this.Player);
      }
    }

    //Method om een enemy op een positie toe te voegen.
    public void AddEnemy(Enemy enemy)
    {
      enemies.Add(enemy);

      // Before LoadContent there is no device or content manager, so initialization waits for
      // LoadContent.
      if (IsLoaded)
        enemy.Initialize(graphics, content);
    }


    // Kijkt of er walls zijn, als dat zo is geeft hij dit door
    public bool RayHit(Vector2 a, Vector2 b)
    {
      // True when any wall crosses the segment from a to b, meaning the straight view between them
      // is blocked.
      return walls.Any(wall => TestLineLineIntersection(wall.Start, wall.End, a, b));
    }



    /// <summary>
    /// Separate from Room.Random; used here only for spawn positions.
    /// </summary>
    private static Random Random = new Random();

    private Level level;

    /// <summary>
    /// Picks a leaf room with equal chance per room, then a uniform point inside it. The level
    /// field is only assigned by the Level constructor, so this needs a World built from a Level.
    /// </summary>
    public Vector2 RandomPosition()
    {
      int i = Random.Next(level.Rooms.Count);
      var r = level.Rooms[i];

      return new Vector2((float)(r.X + Random.NextDouble() * r.Width), (float)(r.Y + Random.NextDouble() * r.Height));
    }
  }
}
