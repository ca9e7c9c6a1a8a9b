/*
 * The player entity, driven by key presses. The constructor subscribes Input to keyboard events,
 * Input maps a key to an Action, and DoAction carries it out. Movement keys set rotation, step
 * through Entity.Move with portal handling, and then recompute visible tiles through the shadow
 * caster. Destroying the player closes the application.
 */
using SdlDotNet.Core;
using SdlDotNet.Input;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DimensionalDungeon
{
	public class Player : Entity
	{
		public Player(string surface, int x = 0, int y = 0) : base("player", surface, x, y)
		{
			Events.KeyboardDown += Input;
		}

		/// <summary>
		/// DoAction relies on this order: Up to Right are 1 to 4 and RotateUp to RotateRight are 5
		/// to 8.
		/// </summary>
		enum Action
		{
			None,
			Up, Left, Down, Right,
			RotateUp, RotateLeft, RotateDown, RotateRight,
			Use,
			Attack,
			SelectedSlotLeft,
			SelectedSlotRight,
			OpenInventory
		}
		Action playerAction;

		public int selectedSlot;

		public override void Destroy()
		{
			base.Destroy();
			Program.betweenTickDelay = 1000;
			Events.QuitApplication();
		}

		void Input(object sender, KeyboardEventArgs args)
		{
			Action tempAction = Action.None;
			switch (args.Key)
			{
				//movement
				case Key.W:
					tempAction = Action.Up;
					break;
				case Key.A:
					tempAction = Action.Left;
					break;
				case Key.S:
					tempAction = Action.Down;
					break;
				case Key.D:
					tempAction = Action.Right;
					break;

				//rotation
				case Key.UpArrow:
					tempAction = Action.RotateUp;
					break;
				case Key.LeftArrow:
					tempAction = Action.RotateLeft;
					break;
				case Key.DownArrow:
					tempAction = Action.RotateDown;
					break;
				case Key.RightArrow:
					tempAction = Action.RotateRight;
					break;

				case Key.Space:
					tempAction = Action.Use;
					break;
				case Key.Return:
					tempAction = Action.Attack;
					break;
				case Key.LeftBracket:
					tempAction = Action.SelectedSlotLeft;
					break;
				case Key.RightBracket:
					tempAction = Action.SelectedSlotRight;
					break;
				case Key.Backspace:
					tempAction = Action.OpenInventory;
					break;
			}

			if (tempAction != Action.None)
			{
				// playerAction holds the action only while DoAction runs and returns to None
				// afterwards.
				playerAction = tempAction;
				DoAction(playerAction);
				playerAction = Action.None;
			}
		}

		void DoAction(Action action, ModifierKeys modifierKeys = ModifierKeys.None)
		{
			int actionIndex = (int)action;
			// Example: Left is 2, so rotation becomes 90 and the player moves in direction 2 (-x).
			if (actionIndex >= 1 && actionIndex <= 4)
			{
				rotation = (actionIndex - 1) * 90;
				if (action == Action.Up)
					Move(3);
				else if (action == Action.Left)
					Move(2);
				else if (action == Action.Down)
					Move(1);
				else if (action == Action.Right)
					Move(0);
				UpdateSeenTiles();
			}
			else if (actionIndex >= 5 && actionIndex <= 8)
			{
				int quarterTurns = actionIndex - 1;
				if (rotation != quarterTurns * 90)
				{
					rotation = quarterTurns * 90;
				}
			}
		}

		public override void UseNothing(int x, int y)
		{

		}

		public void Attack(int x, int y)
		{
		}

		public void UpdateSeenTiles()
		{
			// The seen-tile map is replaced with an empty one before ShadowCast runs from the
			// player's tile out to playerSightDistance.
			Program.world.tilesseen = new Dictionary<Point, World.Tile>();
			ShadowCaster.ShadowCast(x, y, Program.playerSightDistance);
		}
	}
}
