/*
 * Enemy variant that keeps the base defaults of 100 health and speed 0.5. Initialize loads two
 * walk frames, a dead frame, an idle loop, three grunts and one dying grunt, and must run before
 * Update because texture starts out null. Update lets the base class handle movement and sound
 * first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Alvorix
{
    class Pelvonix : Enemy
    {
        Texture2D[] texture;
        public Pelvonix(Vector2 pos) :base(pos)
        {
        }

        public override void Initialize(GraphicsDevice graphics, ContentManager content)
        {
            base.Initialize(graphics, content);
            texture = new Texture2D[3];
            texture[0] = content.Load<Texture2D>("Pelvonix/Walk1");
            texture[1] = content.Load<Texture2D>("Pelvonix/Walk2");
            texture[2] = content.Load<Texture2D>("Pelvonix/Dead");

            this.Idle = content.Load<SoundEffect>("SFX/AbbeyStein_Pelvonix_Idle_b");
            Grunts = new SoundEffect[] {
                content.Load<SoundEffect>("SFX/AbbeyStein_Pelvonix_Grunt_01" )
              , content.Load<SoundEffect>("SFX/AbbeyStein_Pelvonix_Grunt_02b" )
              , content.Load<SoundEffect>("SFX/AbbeyStein_Pelvonix_Grunt_03" ) 
            };
            DyingGrunts = new SoundEffect[] { 
                  content.Load<SoundEffect>("SFX/AbbeyStein_Pelvonix_DyingGrunt")
            };
        }

        public override void Update(GameTime gameTime, World world, Player player)
        {
            base.Update(gameTime, world, player);
            
            // The frame changes every 0.25 s between indices 0 and 1. At 0.6 s, (int)(2.4) = 2 and
            // 2 % 2 = 0, so Walk1 is shown. Index 2 is the dead frame.
            if (!Dead)
                Skin = texture[((int)(gameTime.TotalGameTime.TotalSeconds * 4)) % 2];
            else
                Skin = texture[2]; 
        }
    }
}
