/*
 * Holds the single active gamestate and forwards Render, Update and Quit to it. SwitchGamestate
 * turns a name into a new state object, calling OnLeave on the old state before it calls OnEnter
 * on the new one.
 */
using System.Windows.Forms;

using RXEngine;
using Starhunt.Gamestates;
using Starhunt.Properties;


namespace Starhunt.BaseCode
{
	public class GamestateManager
	{
        private Gamestate mActualGamestate;

        

        public Gamestate ActualGamestate
        {
            get { return mActualGamestate; }
        }

        public void SwitchGamestate(string gameState, string param)
        {
            // OnLeave runs before the name is checked, so an unknown name still calls OnLeave on
            // the current state while keeping it active.
            if (mActualGamestate != null) 
            {
                mActualGamestate.OnLeave();
            }
            Gamestate newState = null;
            // Only "Level" is mapped, and it creates a fresh PlayGamestate each time.
            switch (gameState)
            {
                case ("Level"):
                    newState = new PlayGamestate();
                    break;
            }
            if (newState != null)
            {
                mActualGamestate = newState;
                mActualGamestate.OnEnter();
            }
            else
            {
                RXCore.Log.WriteLine("Couldn't change Gamestate");
            }
        }

        public void SwitchGamestate(string gameState)
        {
            SwitchGamestate(gameState, "");
        }

        /// <summary>
        /// Render, Update and Quit need a state to have been switched in first. With none set, they
        /// throw NullReferenceException.
        /// </summary>
        public void Render()
        {
            mActualGamestate.Render();
        }

        public void Update()
        {
            mActualGamestate.Update();
        }


        public void Quit()
        {
            mActualGamestate.OnLeave();
        }
	}



}
