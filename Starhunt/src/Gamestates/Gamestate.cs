/*
 * Defines the gamestate contract of render, update, enter and leave callbacks over a protected
 * Level. It also provides the concrete PlayGamestate, which creates a Level and forwards each
 * callback to it. GamestateManager calls these methods on its active state.
 */
using RXEngine;
using Starhunt.GameObjects;

namespace Starhunt.Gamestates
{
    public abstract class Gamestate
    {
        protected Level mLevel;

        public Level Level
        {
            get { return mLevel; }
        }


        public abstract void Render();

        public abstract void Update();

        public abstract void OnLeave();

        public abstract void OnEnter();
    }

    public class PlayGamestate : Gamestate
    {

        public PlayGamestate()
        {
            // The Level is created in the constructor, so each switch to "Level" starts with a new
            // level.
            mLevel = new Level();
        }

        public override void Render()
        {


            // Every effect currently in RXCore.EffectCache gets SetGlobalParam once per frame
            // before the level draws, whether or not the level uses it.
            foreach (RXEffect effect in RXCore.EffectCache.Values)
            {
                effect.SetGlobalParam();
            }

            mLevel.Render();

        }

        public override void Update()
        {
            mLevel.Update();
        }

        public override void OnLeave()
        {
            mLevel.OnLeave();
        }

        public override void OnEnter()
        {
            mLevel.OnEnter();
        }

    }
}
