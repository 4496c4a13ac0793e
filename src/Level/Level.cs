/*
 * Holds the game's level data as plain objects: a static table of Level entries, each a character
 * grid plus a dictionary that maps grid characters to LevelItem objects. Item types are Start,
 * Exit, Ground (with IsFragile and IsEmpty flags), Switch and Chrono. Switches and chronos carry
 * Action objects: a SetEmptyGround names a grid character through its Id, and an ActionList groups
 * several actions. None of these types has methods, so what the flags and actions mean depends on
 * the code that reads Levels. Inside this namespace, Action resolves to the class declared here
 * rather than to System.Action, because types in the enclosing namespace take precedence over
 * using imports.
 */
using System;
using System.Collections.Generic;

namespace Block.Level
{
	/// <summary>
	/// One level's layout and view settings. In the table these are filled only through object
	/// initializers, so any property left out keeps its default: null for Rows and Definitions, and
	/// 0 for CameraDistance.
	/// </summary>
	public class Level
	{
		/// <summary>
		/// Set per level, from 5 for the 4 by 4 grid up to 15f for the 23-column fourth level.
		/// </summary>
		public float CameraDistance;

		/// <summary>
		/// Visual theme for the level. Several entries share one value; Garden and BathRoom each
		/// appear more than once.
		/// </summary>
		public ThemeId Theme;

		/// <summary>
		/// One string per grid row and one character per cell. A space has no key in any
		/// Definitions dictionary, so it matches no item. Rows may differ in length: in the eighth
		/// level " t  " has 4 characters while "xxx" below it has 3. The tenth level's "x  h  f "
		/// ends in a space, which also matches no item.
		/// </summary>
		public string[] Rows
		{ get; set; }

		/// <summary>
		/// Maps grid characters to the single item object stored for each one. A key need not
		/// appear in Rows; the first level defines 't' without using it. Several keys may hold
		/// identical settings. The tenth level does this with 'a' to 'k', and its SetEmptyGround
		/// Ids name those letters one by one: switch '2' targets 'b' and switch '3' targets 'c'.
		/// </summary>
		public Dictionary<char, LevelItem> Definitions
		{ get; set; }

		/// <summary>
		/// Static table of all levels in array order. A bool property defaults to false, so new
		/// Ground() is equivalent to new Ground(){ IsEmpty = false }. Eighth level traced: 't'
		/// starts with IsEmpty true, and switch '1' (LimitWeight 1) holds SetEmptyGround{ Id='t',
		/// IsEmpty=false }, so its action names the 't' cells and clears that flag. In the tenth
		/// level some switches undo each other: '5' sets 'f' empty and '6' sets it back, while '1'
		/// sets 'k' empty and '7' sets it back.
		/// </summary>
		public static Level[] Levels = new Level[]
		{
			new Level{ 
				// A 7 by 6 grid of plain 'x' ground with 'E' in the top-left cell and 'S' in the
				// bottom-right. It has no switches, chronos or fragile cells.
				Theme = ThemeId.Paper,
				Rows = new string[]{"Exxxxxx",
									"xxxxxxx",
									"xxxxxxx",
									"xxxxxxx",
									"xxxxxxx",
									"xxxxxxS",},
				Definitions = new Dictionary<char, LevelItem>{ { 'x', new Ground() }, 
																{ 't', new Ground() }, 
																{ 'S', new Start() }, 
																{ 'E', new Exit() }, },
				CameraDistance=6,
			},
			new Level{ 
				Theme = ThemeId.BathRoom,
				Rows = new string[]{"xxxx  xxxx",
									"x  x  x  x",
									"x  x  x  x",
									"x  S  E  x",
									"x        x",
									"x        x",
									"xxxxxxxxxx",},
				Definitions = new Dictionary<char, LevelItem>{ { 'x', new Ground(){ IsEmpty = false} }, 
                                                               { 'S', new Start() }, 
		                                                       { 'E', new Exit() }, 
                                                               { '1', new Switch() }, },
                CameraDistance=7
			},
			new Level{ 
				Theme = ThemeId.Garden,
				Rows = new string[]{"Exxxxxx",
									"x   xxx",
									"x   xxx",
									"x   xxx",
									"xxxxxSx",
									"xxxxxxx",},
				Definitions = new Dictionary<char, LevelItem>{ { 'x', new Ground() }, 
																{ 't', new Ground() }, 
																{ 'S', new Start() }, 
																{ 'E', new Exit() }, },
				CameraDistance=6
			},
            new Level{ 
				Theme = ThemeId.Garden,
				Rows = new string[]{"                      E",
                                    "xxxxxxxxxxxxxxx      xx",
                                    "xSxxxxxxxx  xxxxxx  xxx", 
									"xxx             xxxxxxx", },
				Definitions = new Dictionary<char, LevelItem>{ { 'x', new Ground() }, 
																{ 't', new Ground() }, 
																{ 'S', new Start() }, 
																{ 'E', new Exit() }, },
                CameraDistance = 15f
			},
            new Level{ 
				Theme = ThemeId.Iron,
				Rows = new string[]{"xxxxxS",
                                    "xxfff",
									"xxfff",
                                    "xxffE"  },
				Definitions = new Dictionary<char, LevelItem>{ { 'x', new Ground() },
                                                                { 'f', new Ground(){ IsFragile = true } }, 
																{ 'S', new Start() }, 
																{ 'E', new Exit() }, },
                CameraDistance = 9
			},
            new Level{ 
				Theme = ThemeId.BathRoom,
				Rows = new string[]{"xxxx",
                                    "xxxx",
									"xxEx",
                                    "xxxS"  },
				Definitions = new Dictionary<char, LevelItem>{ { 'x', new Ground(){IsEmpty = false} }, 
                                                               { 'S', new Start() }, 
		                                                       { 'E', new Exit() }, 
                                                               { '1', new Switch() }, },
                CameraDistance = 5
			},
            new Level{ 
				Theme = ThemeId.BathRoom,
				Rows = new string[]{"xxx  xxxx",
                                    "xxx  x  x",
                                    "xxx  x  x",
                                    "xxS  E  xx",
                                    "x       xx",
                                    "xxxxxxxxxxx",
                                    "        xxx"  },
				Definitions = new Dictionary<char, LevelItem>
                { 
                    { 'x', new Ground(){ IsEmpty = false} }, 
                    { 'S', new Start() }, 
		            { 'E', new Exit() }, 
                    { '1', new Switch() }, 
                },
                CameraDistance = 8
			},
            new Level
            { 
				Theme = ThemeId.Garden,
				Rows = new string[] {"xxxxxxxxxxx",
                                     "xxxxxxxxxxE",
                                     "xxxxxxxxxxx",
                                     " t  ",
                                     " t  ",
                                     "xxx",
                                     "x1x",
                                     "xxx",
                                     "xSx"  },
				Definitions = new Dictionary<char, LevelItem>
                { 
                    { 'x', new Ground(){ IsEmpty = false} },
                    { 't', new Ground(){ IsEmpty = true} }, 
                    { 'S', new Start() },
		            { 'E', new Exit() }, 
                    { '1', new Switch(){ LimitWeight = 1, InitialState = SwitchState.Off, OnAction = new SetEmptyGround(){ Id='t', IsEmpty = false} } },
                },
                CameraDistance = 8
			},
            new Level
            {
                Theme = ThemeId.Iron,
				Rows = new string[] { "xxExxffffffxxxxx",
                                      "xxxxxffffffxxxSx",
                                      "xxxxxffffffxxxxx" },
				Definitions = new Dictionary<char, LevelItem>
                { 
                    { 'x', new Ground(){IsEmpty = false} }, 
                    { 'f', new Ground(){ IsFragile = true} }, 
                    { 'S', new Start() },
		            { 'E', new Exit() }
                },
                CameraDistance = 8
            },
            new Block.Level.Level{ 
				Theme = ThemeId.BathRoom,
				Rows = new string[] { "7gg9jj8iiE",
                                      "x  h  f",
                                      "x  h  f ",
                                      "4hh5kk6",
                                      "e  h  c",
                                      "e  h  c",
                                      "2bb1cc3",
                                      "   a",
                                      "   a",
                                      "   S" },
				Definitions = new Dictionary<char, LevelItem>{ 
                    { 'x', new Ground(){ IsEmpty = false} }, 
                    { 'a', new Ground(){ IsEmpty = false} }, 
                    { 'b', new Ground(){ IsEmpty = false} }, 
                    { 'c', new Ground(){ IsEmpty = false} }, 
                    { 'd', new Ground(){ IsEmpty = false} }, 
                    { 'e', new Ground(){ IsEmpty = false} }, 
                    { 'f', new Ground(){ IsEmpty = false} }, 
                    { 'g', new Ground(){ IsEmpty = false} }, 
                    { 'h', new Ground(){ IsEmpty = false} }, 
                    { 'i', new Ground(){ IsEmpty = true } }, 
                    { 'j', new Ground(){ IsEmpty = false} }, 
                    { 'k', new Ground(){ IsEmpty = false} }, 
                    { '1', new Switch
                    { 
                        InitialState = SwitchState.Off,
                        LimitWeight = 1, 
                        OnAction = new ActionList()
                        { 
                            Actions = new Action[]
                            {
                                new SetEmptyGround(){ Id='a', IsEmpty = true}, 
                                new SetEmptyGround(){ Id='k', IsEmpty = true} 
                            }
                        }
                    }}, 
                    { '2', new Switch(){ InitialState = SwitchState.Off, LimitWeight = 1, OnAction = new SetEmptyGround(){ Id='b', IsEmpty = true} } }, 
                    { '3', new Switch(){ InitialState = SwitchState.Off, LimitWeight = 1, OnAction = new SetEmptyGround(){ Id='c', IsEmpty = true} } }, 
                    { '4', new Switch
                    { 
                        InitialState = SwitchState.Off,
                        LimitWeight = 1, 
                        OnAction = new ActionList()
                        { 
                            Actions = new Action[]
                            {
                                new SetEmptyGround(){ Id='j', IsEmpty = true}
                            }
                        }
                    }}, 
                    { '5', new Switch(){ InitialState = SwitchState.Off, LimitWeight = 1, OnAction = new SetEmptyGround(){ Id='f', IsEmpty = true} } }, 
                    { '6', new Switch
                    { 
                        InitialState = SwitchState.Off,
                        LimitWeight = 1, 
                        OnAction = new ActionList()
                        { 
                            Actions = new Action[]
                            {
                                new SetEmptyGround(){ Id='f', IsEmpty = false}
                            }
                        }
                    }},
                    { '7', new Switch
                    { 
                        InitialState = SwitchState.Off,
                        LimitWeight = 1, 
                        OnAction = new ActionList()
                        { 
                            Actions = new Action[]
                            {
                                new SetEmptyGround(){ Id='g', IsEmpty = true}, 
                                new SetEmptyGround(){ Id='k', IsEmpty = false} 
                            }
                        }
                    }}, 
                    { '8', new Switch(){ InitialState = SwitchState.Off, LimitWeight = 1, OnAction = new SetEmptyGround(){ Id='j', IsEmpty = false} } },
                    { '9', new Switch
                    { 
                        InitialState = SwitchState.Off,
                        LimitWeight = 1, 
                        OnAction = new ActionList()
                        { 
                            Actions = new Action[]
                            {
                                new SetEmptyGround(){ Id='i', IsEmpty = false}, 
                                new SetEmptyGround(){ Id='h', IsEmpty = true} 
                            }
                        }
                    }}, 
                    
                    { 'S', new Start() }, 
                    { 'E', new Exit() } 
                },
				CameraDistance=8
            },
            new Level{ 
				Theme = ThemeId.Iron,
				Rows = new string[] { 
                        "xxxxxxx      ",
                        "x     x      ",
                        "x     x      ",
                        "x     x  xxxx",
                        "x    tx  x  x",
                        "x     x  x  x",
                        "Ex1xxxxffx  S",
                        "         xxxx",
                      },
				Definitions = new Dictionary<char, LevelItem>{ 
                    { 'x', new Ground(){ IsEmpty = false} }, 
                    { 'S', new Start() }, 
                    { 't', new Ground(){ IsEmpty = true} }, 
                    { 'f', new Ground(){ IsFragile = true } }, 
                    { 'E', new Exit() }, 
                    { '1', new Switch
                    { 
                        LimitWeight = 2,
                        InitialState = SwitchState.Off, 
                        OnAction = new SetEmptyGround(){ Id='t', IsEmpty = false }
                    } }, 
                },
                CameraDistance=8
			},
            new Level
            {
                Theme = ThemeId.Garden,
                Rows = new string[]
                { 
                    " fffffffEddd",
                    " fffffffdddd",
                    " ffC    dddd",
                    " fff  ",
                    " fff  ",
                    "xxxxxxx",
                    "xxxSxxx"
                },
                Definitions = new Dictionary<char, LevelItem>
                {
                    { 'x', new Ground(){ IsEmpty=false } },
                    { 'd', new Ground(){ IsEmpty=false } },
                    { 'f', new Ground(){ IsEmpty=false, IsFragile=true } },
                    { 'S', new Start() },
                    { 'E', new Exit() },
                    { 'C', new Chrono()
                        {
                            Time = 5000,
                            Action = new SetEmptyGround()
                            {
                                Id = 'd', IsEmpty=true
                            }
                        }
                    }
                },
                CameraDistance = 8
            },
            new Level
            {
                Theme = ThemeId.Garden,
                Rows = new string[]
                { 
                    "  xxxx  xxxx",
                    "  xxxx  xxxx",
                    "  x  x  x  x",
                    "  x  x  x  C",
                    "  x  x  x  x",
                    "xxx  x  x  S",
                    "xxx  xxxx  x",
                    "xxx  xxxx  E"
                },
                Definitions = new Dictionary<char, LevelItem>
                {
                    { 'x', new Ground() },
                    { 'S', new Start() },
                    { 'C', new Chrono()
                    {
                        Time = 22000,
                        Action = new SetEmptyGround(){ Id = 'x', IsEmpty = true }
                    } },
                    { 'E', new Exit() }
                },
                CameraDistance = 8
            }
		};
	}

	/// <summary>
	/// Empty base type that lets one Definitions dictionary hold every kind of cell. Because it has
	/// no members, code reading a level can only tell Start, Ground, Exit, Switch and Chrono apart
	/// by runtime type.
	/// </summary>
	public class LevelItem
	{
	}

	/// <summary>
	/// Item mapped to 'S'. Every level in the table places exactly one 'S' in its Rows, and
	/// likewise exactly one 'E'.
	/// </summary>
	public class Start : LevelItem
	{
	}
	public class Ground : LevelItem
	{
        /// <summary>
        /// Defaults to false. It is set true for the 'f' cells of the Iron levels and of the Garden
        /// level with a Chrono, where 'f' also states IsEmpty=false explicitly.
        /// </summary>
        public bool IsFragile { get; set; }

        /// <summary>
        /// Defaults to false. Entries set it true for cells that start empty: 't' in the eighth and
        /// eleventh levels and 'i' in the tenth. SetEmptyGround carries the same flag, keyed by
        /// grid character.
        /// </summary>
        public bool IsEmpty { get; set; }
	}
	public class Exit : LevelItem
	{
	}

	public class Switch : LevelItem
	{
		/// <summary>
		/// Switches placed in Rows use 1, except the eleventh level's '1', which uses 2. The bare
		/// new Switch() entries, whose '1' never appears in their Rows, leave it at 0.
		/// </summary>
		public int LimitWeight { get; set; }
		/// <summary>
		/// Every configured switch sets SwitchState.Off explicitly. Bare new Switch() entries keep
		/// the enum's default value.
		/// </summary>
		public SwitchState InitialState { get; set; }

		/// <summary>
		/// Holds one Action. Several steps are expressed by wrapping them in an ActionList, as
		/// switches '1', '7' and '9' of the tenth level do. It is null in the bare Switch entries.
		/// </summary>
		public Action OnAction { get; set; }

		/// <summary>
		/// No switch in the table sets this, so it is null in all of them.
		/// </summary>
		public Action OffAction { get; set; }
	}

	/// <summary>
	/// Empty base for the effects that Switch and Chrono carry. SetEmptyGround and ActionList
	/// derive from it.
	/// </summary>
	public class Action
	{ }
    public class Chrono : LevelItem
    {
        /// <summary>
        /// Set to 5000 and 22000 in the two levels that use a Chrono. It is stored as a float
        /// although both values are whole numbers.
        /// </summary>
        public float Time { get; set; }

        /// <summary>
        /// Effect tied to the chrono. In the last level it names 'x', the key used by nearly every
        /// ground cell of that grid.
        /// </summary>
        public Action Action { get;set;}
    }

	public class SetEmptyGround : Action
	{
		/// <summary>
		/// Grid character whose Ground entry is targeted. Every Id in the table matches a key in
		/// the same level's Definitions, such as 't', 'd' or 'x'.
		/// </summary>
		public char Id { get; set; }
		/// <summary>
		/// Value given to that Ground entry's IsEmpty flag.
		/// </summary>
		public bool IsEmpty { get; set; }
	}

	public class ActionList : Action
	{
		/// <summary>
		/// Steps kept in array order; for example, switch '9' sets 'i' not empty before setting 'h'
		/// empty. A one-element list, as switch '4' uses, carries the same single action that a
		/// bare SetEmptyGround would.
		/// </summary>
		public Action[] Actions { get; set; }
	}
}
