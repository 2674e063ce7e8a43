/*
 * Holds an ordered list of named stages, each an ordered list of transformations. Stages built
 * through AddStage are editable; Clone produces copies that keep only the source's current array
 * and no list, so their mutators throw "Stage is readonly".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UXDivers.Xaml
{
	internal class TransformationPlan
	{
		List<Stage> _stages;

		public TransformationPlan()
		{
			_stages = new List<Stage>();
		}

		/// <summary>
		/// An index of -1 or at least the count appends; otherwise the stage is inserted before the
		/// one at that index, so with two stages index 5 appends and index 0 puts it first.
		/// </summary>
		public Stage AddStage(string name, ITransformation[] transformations, int index = -1)
		{
			var stage = new Stage(name, transformations);
			if (index == -1 || index >= _stages.Count)
			{
				_stages.Add(stage);
			}
			else
			{
				_stages.Insert(index, stage);
			}
			return stage;
		}

		public IReadOnlyList<Stage> Stages
		{
			get { return _stages; }
		}

		public Stage[] Clone()
		{
			// Each copy snapshots the array at cloning time; later edits to the original build a
			// new array and do not reach the copy.
			return Stages.Select(s => new Stage(s)).ToArray();
		}

		public class Stage
		{
			List<ITransformation> _transformations;
			/// <summary>
			/// Built on demand from the list and dropped by every mutator, so the next read
			/// rebuilds it.
			/// </summary>
			ITransformation[] _transformationArray;

			internal Stage(Stage stage)
			{
				Name = stage.Name;
				_transformationArray = stage.Transformations;
			}

			internal Stage(string name, ITransformation[] transformations)
			{
				Name = name;
				if (transformations == null)
				{
					_transformations = new List<ITransformation>();
				}
				else
				{
					// Copied so later changes to the caller's array do not affect the stage.
					_transformations = new List<ITransformation>(transformations);
				}
			}

			public string Name { get; private set; }

			public ITransformation[] Transformations
			{
				get
				{
					if (_transformationArray == null)
					{
						_transformationArray = _transformations.ToArray();
					}
					return _transformationArray;
				}
			}

			public void Insert(ITransformation transformation, int index)
			{
				if (_transformations == null)
					throw new InvalidOperationException("Stage is readonly");
				_transformationArray = null;
				_transformations.Insert(index, transformation);
			}

			public void Add(ITransformation transformation)
			{
				if (_transformations == null)
					throw new InvalidOperationException("Stage is readonly");

				_transformationArray = null;
				_transformations.Add(transformation);
			}

			public void InsertBefore(string name, ITransformation transformation)
			{
				if (_transformations == null)
					throw new InvalidOperationException("Stage is readonly");

				_transformationArray = null;
				// The array is already cleared, so GetIndex searches the live list and throws
				// before anything is inserted if the name is absent; with duplicates the first
				// match wins.
				var index = GetIndex(name);
				_transformations.Insert(index, transformation);
			}

			public void InsertAfter(string name, ITransformation transformation)
			{
				if (_transformations == null)
					throw new InvalidOperationException("Stage is readonly");

				_transformationArray = null;
				var index = GetIndex(name);
				// With A, B, C, inserting X after "B" gives A, B, X, C.
				_transformations.Insert(index + 1, transformation);
			}

			int GetIndex(string name)
			{
				int index = -1;
				if (_transformationArray != null)
				{
					for (int i = 0; i < _transformationArray.Length; i++)
					{
						if (_transformationArray[i].Name == name)
						{
							index = i;
							break;
						}
					}
				}
				else
				{
					index = _transformations.FindIndex(t => t.Name == name);
				}

				if (index == -1)
				{
					throw new ArgumentException(string.Format("No transformation with name {0} was found.", name));
				}

				return index;
			}
		}
	}
}
