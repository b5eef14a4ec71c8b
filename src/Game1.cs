/*
 * Runs a full-screen arcade game in which the player steers one sprite with the arrow keys, fires
 * a single projectile with Space, and shoots 15 enemies that drift across the screen and wrap
 * around its edges. LoadContent fills every sprite, Update moves them and resolves hits each
 * frame, and Draw renders whatever is still alive. Update and Draw share the Oggetto fields, and
 * Update is the only method that changes them after loading. The game exits on Escape or Back, or
 * once every enemy is dead.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Dragonball
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// The player starts with speed 0 and heading 0, which points along +X.
        /// </summary>
        Oggetto goku = new Oggetto();
        Oggetto sfondo = new Oggetto();
        /// <summary>
        /// Each enemy array holds five entries, created in LoadContent; Update and Draw index 0 to
        /// 4 and expect every slot to be filled.
        /// </summary>
        Oggetto[] cell = new Oggetto[5];
        Oggetto[] freezer = new Oggetto[5];
        Oggetto[] majinbuu = new Oggetto[5];
        /// <summary>
        /// There is at most one projectile. When vivo is false it is ready to be fired again.
        /// </summary>
        Oggetto sfera = new Oggetto();
        Random random = new Random();
        KeyboardState tastiera = new KeyboardState();
        /// <summary>
        /// Holds the previous frame's keyboard so that Space fires once per press rather than every
        /// frame it is held.
        /// </summary>
        KeyboardState tastieraPrecedente = new KeyboardState();

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // Positions and screen wrapping use these preferred sizes rather than the actual
            // viewport, so changing them moves the wrap edges as well.
            graphics.PreferredBackBufferWidth = 1400;
            graphics.PreferredBackBufferHeight = 1050;
            graphics.IsFullScreen = true;
            graphics.ApplyChanges();
            
            IsMouseVisible = true;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            sfondo.texture = Content.Load<Texture2D>("sfondo");
            sfondo.posizione = new Vector2(0, 0);

            goku.texture = Content.Load<Texture2D>("Goku");
            goku.posizione = new Vector2(100, 100);
            // A centred origin makes the sprite rotate about its middle, and collisione uses
            // origine.X (half the width) as the hit radius.
            goku.origine = new Vector2(goku.texture.Width / 2, goku.texture.Height / 2);

            sfera.texture = Content.Load<Texture2D>("sfera");
            sfera.origine = new Vector2(sfera.texture.Width / 2, sfera.texture.Height / 2);

            for (int x = 0; x < 5; x++)
            {
                cell[x] = new Oggetto();
                cell[x].texture = Content.Load<Texture2D>("Cell");
                cell[x].origine = new Vector2(cell[x].texture.Width / 2, cell[x].texture.Height / 2);
                // Enemies spawn anywhere on the screen, including on top of the player.
                cell[x].posizione = new Vector2((float)(random.NextDouble() * graphics.PreferredBackBufferWidth), (float)(random.NextDouble() * graphics.PreferredBackBufferHeight));
                cell[x].vivo = true;
                // The heading is a random angle from 0 to 2π radians. It never changes afterwards,
                // so each enemy moves in a straight line and wraps.
                cell[x].direzione = (float)(random.NextDouble() * Math.PI * 2);
                // Random.Next(7, 12) returns a whole number from 7 to 11 pixels per frame.
                cell[x].velocità = random.Next(7, 12);
            }
            for (int x = 0; x < 5; x++)
            {
                freezer[x] = new Oggetto();
                freezer[x].texture = Content.Load<Texture2D>("Freezer");
                freezer[x].origine = new Vector2(freezer[x].texture.Width / 2, freezer[x].texture.Height / 2);
                freezer[x].posizione = new Vector2((float)(random.NextDouble() * graphics.PreferredBackBufferWidth), (float)(random.NextDouble() * graphics.PreferredBackBufferHeight));
                freezer[x].vivo = true;
                freezer[x].direzione = (float)(random.NextDouble() * Math.PI * 2);
                freezer[x].velocità = random.Next(7, 12);
            }
            for (int x = 0; x < 5; x++)
            {
                majinbuu[x] = new Oggetto();
                majinbuu[x].texture = Content.Load<Texture2D>("MajinBuu");
                majinbuu[x].origine = new Vector2(majinbuu[x].texture.Width / 2, majinbuu[x].texture.Height / 2);
                majinbuu[x].posizione = new Vector2((float)(random.NextDouble() * graphics.PreferredBackBufferWidth), (float)(random.NextDouble() * graphics.PreferredBackBufferHeight));
                majinbuu[x].vivo = true;
                majinbuu[x].direzione = (float)(random.NextDouble() * Math.PI * 2);
                majinbuu[x].velocità = random.Next(7, 12);
            }
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// The rectangle takes the texture's own size at posizione. Because the origin is the
        /// texture centre, the sprite is drawn centred on posizione and rotated by direzione.
        /// </summary>
        public void disegnatore(Oggetto forma)
        {
            var rettangolo = new Rectangle((int)forma.posizione.X, (int)forma.posizione.Y, forma.texture.Width, forma.texture.Height);
            spriteBatch.Draw(forma.texture, rettangolo, null, forma.colore, forma.direzione, forma.origine, SpriteEffects.None, 1);
        }
        /// <summary>
        /// Each axis is wrapped on its own, for example X = -3 becomes 1400. The method mutates the
        /// object and returns whether any wrap happened. The player and enemies ignore the return
        /// value, while the projectile uses it to despawn.
        /// </summary>
        public bool inSchermo(Oggetto forma)
        {
            bool rientrato = false;
            if (forma.posizione.X < 0)
            {
                forma.posizione.X = graphics.PreferredBackBufferWidth;
                rientrato = true;
            }
            if (forma.posizione.X > graphics.PreferredBackBufferWidth)
            {
                forma.posizione.X = 0;
                rientrato = true;
            }
            if (forma.posizione.Y < 0)
            {
                forma.posizione.Y = graphics.PreferredBackBufferHeight;
                rientrato = true;
            }
            if (forma.posizione.Y > graphics.PreferredBackBufferHeight)
            {
                forma.posizione.Y = 0;
                rientrato = true;
            }
            return rientrato;
        }
        /// <summary>
        /// Circles are modelled as spheres with Z = 0, and each radius is half the texture width.
        /// With radii 40 and 10, a hit occurs once the centres are within 50 pixels.
        /// </summary>
        public bool collisione(Oggetto forma1, Oggetto forma2)
        {
            BoundingSphere cerchio1 = new BoundingSphere(new Vector3(forma1.posizione.X, forma1.posizione.Y, 0), forma1.origine.X);
            BoundingSphere cerchio2 = new BoundingSphere(new Vector3(forma2.posizione.X, forma2.posizione.Y, 0), forma2.origine.X);
            return cerchio1.Intersects(cerchio2);
        }

        /// <summary>
        /// Runs in this order: exit check, player input and movement, firing, projectile movement
        /// and hits, enemy movement, then the end-of-game check. The keyboard state is saved last
        /// for the next frame's Space edge test.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            //Gestione goku

            tastiera = Keyboard.GetState();
            if (tastiera.IsKeyDown(Keys.Up))
            {
                // The cap is checked before adding, so speed can pass 10 slightly (9.9 becomes
                // 10.1).
                if (goku.velocità < 10)
                    goku.velocità += 0.2f;
            }
            if (tastiera.IsKeyDown(Keys.Down))
            {
                if (goku.velocità > -10)
                    goku.velocità -= 0.2f;
            }
            if (tastiera.IsKeyDown(Keys.Left))
            {
                // Turning scales with speed: at 10 the heading changes by 5° per frame, and at 0
                // it does not turn. A negative speed reverses the turn direction, and Left wins
                // when both keys are held.
                goku.direzione -= MathHelper.ToRadians(goku.velocità / 2);
            }
            else if (tastiera.IsKeyDown(Keys.Right))
            {
                goku.direzione += MathHelper.ToRadians(goku.velocità / 2);
            }

            // The player is wrapped before moving, so it can sit up to one step outside the screen
            // for a frame.
            inSchermo(goku);

            // Screen Y grows downward, so a larger direzione turns the sprite clockwise on screen.
            goku.posizione.X += (float)(Math.Cos(goku.direzione) * goku.velocità);
            goku.posizione.Y += (float)(Math.Sin(goku.direzione) * goku.velocità);
            // Drag removes 3% per frame, for example 10 becomes 9.7 and then 9.409, so the player
            // coasts to a stop when no key is held.
            goku.velocità *= 0.97f;

            if (tastiera.IsKeyDown(Keys.Space) && tastieraPrecedente.IsKeyUp(Keys.Space))
            {
                if (sfera.vivo == false)
                {
                    sfera.direzione = goku.direzione;
                    // The projectile starts at the player's centre along its heading.
                    sfera.posizione = goku.posizione;
                    sfera.velocità = 12.5f;
                    sfera.vivo = true;
                }
            }

            //Gestione sfera
            if (sfera.vivo)
            {
                // Starting from 12.5, the projectile accelerates by 0.01 per frame and reaches 16
                // after about 350 frames.
                if (sfera.velocità < 16)
                    sfera.velocità += 0.01f;
                sfera.posizione.X += (float)(Math.Cos(sfera.direzione) * sfera.velocità);
                sfera.posizione.Y += (float)(Math.Sin(sfera.direzione) * sfera.velocità);
                // The projectile despawns when it leaves the screen. The wrapped position does not
                // matter because firing resets it.
                sfera.vivo = !inSchermo(sfera);

                //Controllo collisioni
                for (int x = 0; x < 5; x++)
                {
                    // These loops keep going after a hit, so one shot can damage every enemy it
                    // overlaps in the same frame.
                    if (cell[x].vivo)
                    {
                        if (collisione(cell[x], sfera))
                        {
                            sfera.vivo = false;
                            if (cell[x].vite > 1)
                            {
                                cell[x].vite--;
                            }
                            else
                                cell[x].vivo = false;
                        }
                    }
                }
                for (int x = 0; x < 5; x++)
                {
                    if (freezer[x].vivo)
                    {
                        if (collisione(freezer[x], sfera))
                        {
                            sfera.vivo = false;
                            if (freezer[x].vite > 1)
                            {
                                freezer[x].vite--;
                            }
                            else
                                freezer[x].vivo = false;
                        }
                    }
                }
                for (int x = 0; x < 5; x++)
                {
                    if (majinbuu[x].vivo)
                    {
                        if (collisione(majinbuu[x], sfera))
                        {
                            sfera.vivo = false;
                            if (majinbuu[x].vite > 1)
                            {
                                majinbuu[x].vite--;
                            }
                            else
                                majinbuu[x].vivo = false;
                        }
                    }
                }
            }

            // Stays true only if none of the 15 enemies is alive, which ends the game below.
            bool mustStop = true;
            //Gestione nemici
            for (int x = 0; x < 5; x++)
            {
                if (cell[x].vivo)
                {
                    cell[x].posizione.X += (float)(Math.Cos(cell[x].direzione) * cell[x].velocità);
                    cell[x].posizione.Y += (float)(Math.Sin(cell[x].direzione) * cell[x].velocità);
                    // Enemies wrap rather than despawn, so they stay on screen until they are
                    // shot.
                    inSchermo(cell[x]);
                    mustStop = false;
                }
            }
            for (int x = 0; x < 5; x++)
            {
                if (freezer[x].vivo)
                {
                    freezer[x].posizione.X += (float)(Math.Cos(freezer[x].direzione) * freezer[x].velocità);
                    freezer[x].posizione.Y += (float)(Math.Sin(freezer[x].direzione) * freezer[x].velocità);
                    inSchermo(freezer[x]);
                    mustStop = false;
                }
            }
            for (int x = 0; x < 5; x++)
            {
                if (majinbuu[x].vivo)
                {
                    majinbuu[x].posizione.X += (float)(Math.Cos(majinbuu[x].direzione) * majinbuu[x].velocità);
                    majinbuu[x].posizione.Y += (float)(Math.Sin(majinbuu[x].direzione) * majinbuu[x].velocità);
                    inSchermo(majinbuu[x]);
                    mustStop = false;
                }
            }

            if (mustStop)
                Exit();

            // Saved after all input checks, so the next frame can tell a new Space press from a
            // held key.
            tastieraPrecedente = tastiera;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // Sprites are drawn in call order, so the background goes first and later sprites
            // appear on top of it.
            spriteBatch.Begin();
            disegnatore(sfondo);
            disegnatore(goku);
            if (sfera.vivo) disegnatore(sfera);
            for (int x = 0; x < 5; x++)
            {
                if (cell[x].vivo) disegnatore(cell[x]);
            }
            for (int x = 0; x < 5; x++)
            {
                if (freezer[x].vivo) disegnatore(freezer[x]);
            }
            for (int x = 0; x < 5; x++)
            {
                if (majinbuu[x].vivo) disegnatore(majinbuu[x]);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
