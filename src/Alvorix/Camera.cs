/*
 * Holds a first-person camera that moves on the ground plane. Yaw is a pending turn, not an
 * absolute heading: UpdateView rotates Dir by it about the Y axis, rebuilds the look-at View and
 * then sets Yaw back to zero. So every change to Position, Yaw or Dir only takes effect once
 * UpdateView runs. Initialize sets the projection from the viewport's aspect ratio and must run
 * before View or Projection are read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Alvorix
{
    public class Camera : GameComponent
    {
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Dir { get; set; }
        public float Yaw { get; set; }

        public Camera(Game game, Vector3 position): base(game) 
        {
            this.Position = position;
            this.Dir = Vector3.Forward;
            Yaw = 0;
        }

        public override void Initialize()
        {
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, Game.GraphicsDevice.Viewport.AspectRatio, 0.1f, 1000.0f);            
            UpdateView();
        }

        public void UpdateView()
        {
            // Because Yaw is cleared below, calling UpdateView again without a new Yaw does not
            // turn the camera a second time.
            Dir = Vector3.Transform(Dir, Matrix.CreateFromYawPitchRoll(Yaw, 0, 0));
            Dir.Normalize();
            View = Matrix.CreateLookAt(Position, Position + Dir, Vector3.Up);
            Yaw = 0;
        }

        public void Forward()
        {
            Position += 0.1f * Dir;
            UpdateView();
        }

        public void Backward()
        {
            Position -= 0.1f * Dir;
            UpdateView();
        }

        public void Left()
        {
            // Up × Dir points to the camera's left: for Dir = Forward (0,0,-1) it gives (-1,0,0).
            // Left adds this vector and Right subtracts it.
            var hor = Vector3.Cross(Vector3.Up, Dir);
            Position += 0.1f * hor;
            UpdateView();
        }

        public void Right()
        {
            var hor = Vector3.Cross(Vector3.Up, Dir);
            Position -= 0.1f * hor;
            UpdateView();
        }

        public void Rotate(float yaw)
        {
            Yaw += yaw;
            UpdateView();
        }
    }
}
