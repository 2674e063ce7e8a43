using System;
using System.Collections.Generic;
using System.Linq;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// The player's menu: options grouped by the category of whoever added them. The application
	/// shows them on its pages.
	/// </summary>
	public static class ActionManager
	{
		public class MenuOption
		{
			internal MenuOption(Guid category, string name, Action<object> action, object parameter)
			{
				Category = category;
				Name = name;
				Action = action;
				Parameter = parameter;
			}

			public Guid Category { get; }

			public string Name { get; }

			public Action<object> Action { get; }

			public object Parameter { get; }

			public void Invoke()
			{
				Action(Parameter);
			}
		}

		private static readonly List<MenuOption> _options = new List<MenuOption>();

		public static IReadOnlyList<MenuOption> MenuOptions
		{
			get
			{
				lock (_options)
					return _options.ToList();
			}
		}

		/// <summary>
		/// The action is called with the parameter when the user picks the option.
		/// </summary>
		public static void AddMenuOption(Guid category, string name, Action<object> action, object parameter)
		{
			lock (_options)
				_options.Add(new MenuOption(category, name, action, parameter));
		}
	}
}
