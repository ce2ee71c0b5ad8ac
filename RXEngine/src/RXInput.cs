/*
 * Reads keyboard, mouse and gamepad input through DirectInput and keeps the current and previous
 * snapshot of each, so callers can ask both whether something is held and whether it went down
 * this frame. The constructor opens every device once, and Update must then be called once per
 * frame to move current state into the "old" fields and read fresh state. KeyGotPressed and
 * GamePadButtonGotPressed compare those two snapshots, so they only change between calls to
 * Update.
 */
using System.Collections.Generic;
using Microsoft.DirectX.DirectInput;
using System.Windows.Forms;


namespace RXEngine
{
	public class RXInput
	{
		Device mKeyb;
		Device mMouse;
		KeyboardState mKeyState;
		RXVector3 mMousepos;
		/// <summary>
		/// Previous-frame key states, filled only for keys from Key.Escape through Key.MediaSelect;
		/// KeyGotPressed looks up the key passed in here.
		/// </summary>
		Dictionary<Key,bool> mOldKeys;
		/// <summary>
		/// Parallel to mGamepads: index i of each list belongs to the same device.
		/// </summary>
		List<GamepadState> mGamepadStates;
		List<GamepadState> mOldGamepadStates;

		List<Device> mGamepads;
		Control mParent;

		/// <summary>
		/// Changing Parent after construction does not alter the devices' cooperative level unless
		/// InitializeKeyboard or InitializeMouse is called again.
		/// </summary>
		public Control Parent
		{
			get { return mParent; }
			set { mParent = value; }
		}

		public RXInput(Control parent)
		{
			RXCore.Log.Write( "Initilizing DirectInput... " );

			// Must be set before the Initialize calls, because keyboard and mouse pass it to
			// SetCooperativeLevel.
			mParent = parent;
			
			// Created before InitializeKeyboard, which seeds it.
			mOldKeys = new Dictionary<Key, bool>();

			this.InitializeKeyboard();
			this.InitializeMouse();
			this.InitializeGamePads();

			RXCore.Log.WriteLine( "Successful" );
		}

		public void InitializeGamePads()
		{
			// Fresh lists are created, so calling this again drops previously opened pads and
			// renumbers them.
			mGamepads = new List<Device>();
			mGamepadStates = new List<GamepadState>();
			mOldGamepadStates = new List<GamepadState>();

			DeviceList gamepadList = Manager.GetDevices( DeviceClass.GameControl, EnumDevicesFlags.AttachedOnly );
			List<DeviceInstance> gamepads = new List< DeviceInstance >();

			while( gamepadList.MoveNext() )
			{
				DeviceInstance inst = ( DeviceInstance )( gamepadList.Current );
				// Only devices typed as gamepads are kept; other game controllers are skipped, and
				// pad numbers follow enumeration order.
				if( inst.DeviceType == DeviceType.Gamepad )
				{
					gamepads.Add( inst );
				}
			}

			foreach( DeviceInstance dev in gamepads )
			{
				Device device = new Device( dev.InstanceGuid );
				device.SetDataFormat( DeviceDataFormat.Joystick );
				device.Acquire();

				mGamepads.Add( device );
				mGamepadStates.Add( new GamepadState() );
				mOldGamepadStates.Add( new GamepadState() );
			}
		}

		public void InitializeKeyboard()
		{
			mKeyb = new Device( SystemGuid.Keyboard );
			mKeyb.SetCooperativeLevel( mParent, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background );
			mKeyb.Acquire();

			// Seeding mOldKeys with the starting state means a key already held at startup does
			// not count as newly pressed on the first Update.
			mKeyState = mKeyb.GetCurrentKeyboardState();
			for( Key key = Key.Escape; key <= Key.MediaSelect; ++key )
			{
				mOldKeys[ key ] = mKeyState[ key ];
			}
		}

		public void InitializeMouse()
		{
			mMouse = new Device( SystemGuid.Mouse );
			mMouse.SetCooperativeLevel( mParent, CooperativeLevelFlags.NonExclusive | CooperativeLevelFlags.Background );
			mMouse.Acquire();
			MouseState mstate = mMouse.CurrentMouseState;
			mMousepos = new RXVector3( mstate.X, mstate.Y, mstate.Z );
		}

		public void Update()
		{
			// Old states are copied before the new read; reversing these steps would make old and
			// current equal and KeyGotPressed always false.
			for( Key key = Key.Escape; key <= Key.MediaSelect; ++key )
			{
				mOldKeys[ key ] = mKeyState[ key ];
			}

			mKeyState = mKeyb.GetCurrentKeyboardState();

			MouseState mstate = mMouse.CurrentMouseState;

			mMousepos = new RXVector3( mstate.X, mstate.Y, mstate.Z );

			if( mGamepads.Count > 0 )
			{
				for( int i = 0; i < mGamepads.Count; ++i )
				{
					// GamepadState is a struct, so this assignment copies the value rather than
					// sharing it.
					mOldGamepadStates[ i ] = mGamepadStates[ i ];

					// Game pads must be polled before their state is read, or CurrentJoystickState
					// returns stale data. An unplugged pad keeps its last state and is acquired
					// again once it is back.
					try
					{
						mGamepads[ i ].Poll();
						mGamepadStates[ i ] = GetGamepadState( mGamepads[ i ].CurrentJoystickState );
					}
					catch( Microsoft.DirectX.DirectXException )
					{
						// If the read failed, mGamepadStates[i] is unchanged and now equals the
						// old copy, so every GamePadButtonGotPressed for that pad is false this
						// frame.
						try
						{
							mGamepads[ i ].Acquire();
						}
						catch( Microsoft.DirectX.DirectXException )
						{
						}
					}
				}
			}
		}

		private struct GamepadState
		{
			public bool Left;
			public bool Right;
			public bool Up;
			public bool Down;

			public bool A;
			public bool B;
			public bool C;
			public bool X;
			public bool Y;
			public bool Z;
			public bool LS;
			public bool RS;
		}

		private GamepadState GetGamepadState( JoystickState state )
		{
			GamepadState retState = new GamepadState();

			int[] povState = state.GetPointOfView();
			// Point-of-view is reported in hundredths of a degree clockwise from up, so 9000 is
			// right and 4500 sets both Up and Right; any value not listed leaves all four
			// direction flags false.
			if( povState[ 0 ] == 0 )
			{
				retState.Up = true;
			}
			if( povState[ 0 ] == 4500 )
			{
				retState.Up = true;
				retState.Right = true;
			}
			if( povState[ 0 ] == 9000 )
			{
				retState.Right = true;
			}
			if( povState[ 0 ] == 13500 )
			{
				retState.Down = true;
				retState.Right = true;
			}
			if( povState[ 0 ] == 18000 )
			{
				retState.Down = true;
			}
			if( povState[ 0 ] == 22500 )
			{
				retState.Down = true;
				retState.Left = true;
			}
			if( povState[ 0 ] == 27000 )
			{
				retState.Left = true;
			}
			if( povState[ 0 ] == 31500 )
			{
				retState.Up = true;
				retState.Left = true;
			}


			byte[] buttons = state.GetButtons();

			// Only the exact value 128 counts as held; buttons beyond index 7 are ignored.
			if( buttons[ 0 ] == 128 )
				retState.A = true;

			if( buttons[ 1 ] == 128 )
				retState.B = true;

			if( buttons[ 2 ] == 128 )
				retState.C = true;

			if( buttons[ 3 ] == 128 )
				retState.X = true;

			if( buttons[ 4 ] == 128 )
				retState.Y = true;

			if( buttons[ 5 ] == 128 )
				retState.Z = true;

			if( buttons[ 6 ] == 128 )
				retState.LS = true;

			if( buttons[ 7 ] == 128 )
				retState.RS = true;

			return retState;
		}

		public bool KeyPressed( Key key )
		{
			return mKeyState[ key ];
		}

		public bool KeyGotPressed( Key key )
		{
			// True only on the first Update where the key is down, e.g. old false and current
			// true; holding it into the next frame gives false.
			if( mKeyState[ key ] && !mOldKeys[ key ] )
				return true;
			else
				return false;
		}

		public bool GamePadButtonPressed( RXGamePadButton button, int gamepad )
		{
			// A pad index at or beyond the number of opened pads returns false instead of
			// throwing.
			if( mGamepadStates.Count > gamepad )
			{
				switch( button )
				{
					case RXGamePadButton.A:
						return mGamepadStates[ gamepad ].A;
					case RXGamePadButton.B:
						return mGamepadStates[ gamepad ].B;
					case RXGamePadButton.C:
						return mGamepadStates[ gamepad ].C;
					case RXGamePadButton.X:
						return mGamepadStates[ gamepad ].X;
					case RXGamePadButton.Y:
						return mGamepadStates[ gamepad ].Y;
					case RXGamePadButton.Z:
						return mGamepadStates[ gamepad ].Z;
					case RXGamePadButton.Up:
						return mGamepadStates[ gamepad ].Up;
					case RXGamePadButton.Down:
						return mGamepadStates[ gamepad ].Down;
					case RXGamePadButton.Left:
						return mGamepadStates[ gamepad ].Left;
					case RXGamePadButton.Right:
						return mGamepadStates[ gamepad ].Right;
					case RXGamePadButton.LS:
						return mGamepadStates[ gamepad ].LS;
					case RXGamePadButton.RS:
						return mGamepadStates[ gamepad ].RS;
					default:
						return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Same index rule as GamePadButtonPressed; true only when the flag went from false to true
		/// across the last Update.
		/// </summary>
		public bool GamePadButtonGotPressed( RXGamePadButton button, int gamepad )
		{
			if( mGamepadStates.Count > gamepad )
			{
				switch( button )
				{
					case RXGamePadButton.A:
						return ( mGamepadStates[ gamepad ].A == true && mOldGamepadStates[ gamepad ].A == false);
					case RXGamePadButton.B:
						return ( mGamepadStates[ gamepad ].B == true && mOldGamepadStates[ gamepad ].B == false);
					case RXGamePadButton.C:
						return ( mGamepadStates[ gamepad ].C == true && mOldGamepadStates[ gamepad ].C == false);
					case RXGamePadButton.X:
						return ( mGamepadStates[ gamepad ].X == true && mOldGamepadStates[ gamepad ].X == false);
					case RXGamePadButton.Y:
						return ( mGamepadStates[ gamepad ].Y == true && mOldGamepadStates[ gamepad ].Y == false);
					case RXGamePadButton.Z:
						return ( mGamepadStates[ gamepad ].Z == true && mOldGamepadStates[ gamepad ].Z == false);
					case RXGamePadButton.Up:
						return ( mGamepadStates[ gamepad ].Up == true && mOldGamepadStates[ gamepad ].Up == false);
					case RXGamePadButton.Down:
						return ( mGamepadStates[ gamepad ].Down == true && mOldGamepadStates[ gamepad ].Down == false);
					case RXGamePadButton.Left:
						return ( mGamepadStates[ gamepad ].Left == true && mOldGamepadStates[ gamepad ].Left == false);
					case RXGamePadButton.Right:
						return ( mGamepadStates[ gamepad ].Right == true && mOldGamepadStates[ gamepad ].Right == false);
					case RXGamePadButton.LS:
						return ( mGamepadStates[ gamepad ].LS == true && mOldGamepadStates[ gamepad ].LS == false);
					case RXGamePadButton.RS:
						return ( mGamepadStates[ gamepad ].RS == true && mOldGamepadStates[ gamepad ].RS == false);
					default:
						return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the X, Y and Z axis values from the mouse state read in the last Update or
		/// InitializeMouse.
		/// </summary>
		public RXVector3 MouseMovement()
		{
			return mMousepos;
		}

		public float XMovement
		{
			get { return mMousepos.X; }
		}

		public float YMovement
		{
			get { return mMousepos.Y; }
		}

		public float ZMovement
		{
			get { return mMousepos.Z; }
		}
	}
}
