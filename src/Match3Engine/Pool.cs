using System;
using System.Collections.Generic;

namespace Match3Engine
{
	/// <summary>
	/// Generic object pool: GetObject hands out a pooled object or makes a new one with the generator,
	/// PutObject takes one back.
	/// </summary>
	public class Pool<T> where T : class
	{
		private readonly Func<T> _objGenerator;
		private readonly Stack<T> _objects = new Stack<T>();

		public Pool(Func<T> objGenerator)
		{
			_objGenerator = objGenerator;
		}

		public virtual T GetObject()
		{
			return _objects.Count > 0 ? _objects.Pop() : CreateObject();
		}

		public virtual void PutObject(T item)
		{
			if (!_objects.Contains(item))
				_objects.Push(item);
		}

		public virtual T CreateObject()
		{
			return _objGenerator();
		}

		public virtual void Clear()
		{
			_objects.Clear();
		}
	}//EndOfclass
}//EndOfnamespace
