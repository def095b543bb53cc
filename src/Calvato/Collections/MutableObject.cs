namespace Calvato.Collections
{
    using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	using System.Xml.Serialization;
	using System.Reflection;

	/// <summary>
	/// Base class for objects that track their modified and validated state.
	/// </summary>
	[Serializable]
	public abstract class MutableObject:ICloneable
	{
		/// <summary>
		/// flag the is true if the object has changed
		/// </summary>
		bool dirty = false;

		/// <summary>
		/// flag that is true if the object is valid
		/// </summary>
		bool validated = false;

		/// <summary>
		/// flag that is true if we are in update mode
		/// </summary>
		bool batchUpdate = false;

		/// <summary>
		/// a hash table to hold the changed eventargs when in update mode
		/// </summary>
		Hashtable eventsHash = new Hashtable();

#region Events

		private EventHandler Modified;

		/// <summary>
		/// Add a handler that wants to know if this object changes value
		/// </summary>
		/// <param name="e">delegate to be invoked when modified</param>
		public void AddModifiedListener(EventHandler e)
		{
			System.EventHandler handler2;
			System.EventHandler modified = this.Modified;
			// Lock-free add: combine onto a snapshot, and store only if the field still holds that
			// snapshot. If another thread changed it in between, retry with the newer list so no
			// concurrent add or remove is lost.
			do
			{
				handler2 = modified;
				System.EventHandler handler3 = (System.EventHandler) System.Delegate.Combine(handler2, e);
				modified = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.Modified, handler3, handler2);
			}
			while (modified != handler2);
		}

		/// <summary>
		/// Remove a handler that wants to know if this object changes value
		/// </summary>
		/// <param name="e">the delegate to remove</param>
		public void RemoveModifiedListener(EventHandler e)
		{
			 System.EventHandler handler2;
            System.EventHandler modified = this.Modified;
            do
            {
                handler2 = modified;
                // Delegate.Remove returns null when the last handler goes. Removing a handler that
                // is not in the list leaves it unchanged, so the loop ends after one pass.
                System.EventHandler handler3 = (System.EventHandler) System.Delegate.Remove(handler2, e);
                modified = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.Modified, handler3, handler2);
            }
            while (modified != handler2);
		}

		private EventHandler Validated;

		/// <summary>
		/// Add a handler to know if a the object becomes valid 
		/// </summary>
		/// <param name="e">the delegate to add</param>
		public void AddValidatedListener(EventHandler e)
		{
			System.EventHandler handler2;
            System.EventHandler validated = this.Validated;
            do
            {
                handler2 = validated;
                System.EventHandler handler3 = (System.EventHandler) System.Delegate.Combine(handler2, e);
                validated = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.Validated, handler3, handler2);
            }
            while (validated != handler2);
		}

		/// <summary>
		/// Remove a handler that no longer cares if this objects become valid
		/// </summary>
		/// <param name="e">the delegate to remove</param>
		public void RemoveValidatedListener(EventHandler e)
		{
			 System.EventHandler handler2;
             System.EventHandler validated = this.Validated;
            do
            {
                handler2 = validated;
                System.EventHandler handler3 = (System.EventHandler) System.Delegate.Remove(handler2, e);
                validated = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.Validated, handler3, handler2);
            }
            while (validated != handler2);
		}

#endregion

#region Properties

		/// <summary>
		/// true if the object has been modified since last create, load or save
		/// </summary>
		public virtual bool IsDirty()
		{
			return dirty;
		}

		/// <summary>
		/// set whether the object has been modified
		/// </summary>
		public virtual void SetDirty(bool value)
		{
			// Changes the flag only; no Modified notification is raised.
			dirty = value;
		}

		/// <summary>
		/// true if the object is in a validated state.
		/// </summary>
		public virtual bool IsValidated()
		{
			return validated;
		}

		/// <summary>
		/// change the validated state.
		/// a class that derived from this one might want to provide 
		/// its own way to change the validate state,
		/// Whether or not to send notification will depened on if
		/// the derived class wants anyone to be-able to reload the 
		/// UI and have any affect on the object.
		/// </summary>
		public virtual void SetValidated(bool value)
		{
			// Setting the same value again raises nothing.
			if (validated != value)
			{
				// The flag changes at once even while batching; only the notification is deferred.
				validated = value;
				OnValidated(EventArgs.Empty);
			}
		}


		/// <summary>
		/// Put this object in update mode, 
		/// events will be delayed until EndBatchUpdate is called
		/// </summary>
		public void BeginBatchUpdate()
		{
			batchUpdate = true;
		}

		/// <summary>
		/// end update mode and invoke any events. 
		/// If reloading data into a control, we want to wait until the update of 
		/// all the properties is done. This prevents flickering in the control UI.
		/// The object's events will now be fired if needed, only once.
		/// </summary>
		public void EndBatchUpdate()
		{
			string className;
			EventHandler e;
			MethodInfo method;

			//we only clear the events if we were in update mode, might have a valid update
			if(!batchUpdate)
				return;

			//we are now out of update mode
			batchUpdate = false;

			//we have some changes made while batching the updates, so show what is new
			foreach(string key in eventsHash.Keys)
			{
				// batchUpdate is already false here, so each invoked method takes its non-batch
				// branch and raises its event. While still batching, it would only find its key
				// queued and raise nothing.
				className = key;
				//the className stores one of the delegates that want to get the update
				method = eventsHash[className] as MethodInfo;
				// Each queued method runs once however often it was called while batching, and
				// always with EventArgs.Empty; the original arguments are not kept. Hashtable
				// order is not defined, so Modified and Validated may fire in either order.
				if(method != null)
				{
					//treat it as what is really is a MethodInfo and a changed eventargs
					method.Invoke(this, new object[]{EventArgs.Empty});
				}
			}

			//all the updates are posted so clear out the hashtable
			eventsHash.Clear();
		}

#endregion

		/// <summary>
		/// clear the validated state of this object
		/// </summary>
		public virtual void ClearValidated()
		{
			// Goes through SetValidated, so Validated is raised only if the object was validated.
			SetValidated(false);
		}

		#region Methods

		/// <summary>
		/// Create a clone of this  object
		/// </summary>
		/// <returns>a new mutableobj</returns>
		public virtual MutableObject CloneObject()
		{
			return (MutableObject) ((ICloneable) this).Clone();
		}

		/// <summary>
		/// This is a simple way to save this object
		/// </summary>
		/// <param name="FileName"></param>
		public virtual void SaveToFile(string FileName)
		{
			XmlSerializer serializer;
			TextWriter writer;
			
			// Create an XmlSerializer for the ApplicationSettings type.
			serializer = new XmlSerializer(this.GetType());

			//open the file
			writer = new StreamWriter(FileName);
			// Close runs even if Serialize throws. StreamWriter has already replaced any existing
			// file, so a failed save can leave it partly written.
			try
			{
				//save ourselves
				serializer.Serialize(writer, this);
			}
			finally
			{
				writer.Close();
			}
		}

		/// <summary>
		/// This is a simple way to load an object that was saved by the SaveToFile() method
		/// </summary>
		/// <param name="t">the type of the object expected</param>
		/// <param name="FileName">the xml file to load</param>
		protected static MutableObject LoadFromFile(Type t, string FileName)
		{
			// The private flags and listeners are not public, so XmlSerializer does not write
			// them. A loaded object starts with dirty and validated false and no listeners.
			// Deserialize throws if the file's root does not match t.
			MutableObject o = null;
			XmlSerializer serializer;
			TextReader reader;

			//Create an XmlSerializer for the type.
			serializer = new XmlSerializer(t);

			//open the file
			reader = new StreamReader(FileName);
			try
			{
				//try to deserialize
				o = (MutableObject) serializer.Deserialize(reader);
			}
			finally
			{
				reader.Close();
			}

			//all done
			return o;
		}

#endregion

		/// <summary>
		/// This is a custom method. Most .Net components follow the model where changes
		/// to properties cause the control to reload from the backing store. Doing a reload
		/// on a listbox or tree listing destroys the current selection. (The current selected
		/// item actually loses it's hash code and falls out of the data store until you re-create
		/// it and add it back).
		/// 
		/// The idea here is that you can tell an mutableObj to add objects that have been changed
		/// by property setters to be stored in a hashtable. To get the last reload pass, call
		/// EndBatchUpdate().
		/// 
		/// Created to deal with the PropertyGrid's reload/destroy-the-selected-entry problem
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnModified(EventArgs e)
		{
			// While batching, dirty is not set and no handler runs; only this method is queued
			// under its key. It is set when EndBatchUpdate replays the call.
			if(batchUpdate)	//hold off on the events until the EndBatchUpdate() method is invoked
			{
				//we only want to save it once, so check if it is already saved
				if(eventsHash[StringLookup.GetString(-766021482)] == null)
				{
					//add a pointer to the current method to our hash
					eventsHash.Add(StringLookup.GetString(-766021482), MethodInfo.GetCurrentMethod());
				}
			}
			else
			{
				dirty = true;
				if (Modified != null)
					Modified(this, e);
			}
		}

		/// <summary>
		/// the object has been written to disk or set valid
		/// </summary>
		protected virtual void OnValidated(EventArgs e)
		{
			if(batchUpdate)	//hold off on the events until the EndBatchUpdate() method is invoked
			{
				//we only want to save it once, so check if it is already saved
				if(eventsHash[StringLookup.GetString(-766021465)] == null)
				{
					//add a pointer to the current method to our hash
					eventsHash.Add(StringLookup.GetString(-766021465), MethodInfo.GetCurrentMethod());
				}
			}
			else
			{
				if (Validated != null)
					Validated(this, e);
			}
		}

		#region ICloneable Members

		/// <summary>
		/// create a clone of this object
		/// </summary>
		/// <returns></returns>
		object ICloneable.Clone()
		{
			Type t;
			object o;
			PropertyInfo[] pis;

			//get our type
			t = this.GetType();

			//if we are a system type, just return ourselves
			if (t.IsValueType || t == typeof(String))
				return this;

			//create the new sub-object's type via reflection
			o = Activator.CreateInstance(t, true);
			// The true argument allows a non-public parameterless constructor. Without one this
			// throws MissingMethodException. Only public members are copied below, so the clone
			// starts not dirty, not validated and without listeners.
			MutableObject newObj = (MutableObject) o;

			//get all the public properties
			pis = t.GetProperties();

			//for all the values
			setProperties(newObj, pis);
			// Public properties are copied first, then public fields.
			setProperties(newObj, t.GetFields());

			return newObj;
		}

		/// <summary>
		/// Members whose type passes the doClone test are filled element by element into the new
		/// object. Other writable members are assigned, after ICloneable values are copied through
		/// a public method invoked by name.
		/// </summary>
		private void setProperties(object newObj, MemberInfo[] mis)
		{
			Type t, interfaceType;
			object currentValue, currentNewValue;
			System.Collections.IEnumerable enumerable;
			System.Collections.IList collection2;
			bool isArray = false,isReadOnly = false;
			int size=0, count=0;
			bool canWrite, doClone;
			
			foreach(MemberInfo mi in mis)
			{
				if(mi is PropertyInfo)
				{
					PropertyInfo pi = (PropertyInfo) mi;

					//get the info for getting and setting
					t = pi.PropertyType;
					// A read-only property is reached only through the doClone path, which fills
					// the collection the new object already holds.
					canWrite = pi.CanWrite;
				}
				else if (mi is FieldInfo)
				{
					FieldInfo fi = (FieldInfo)mi;
					t = fi.FieldType;
					canWrite = true;
				}
				else
					return;

				//calculate if the object is valuetype or interface
				doClone = (!t.IsValueType  && 
					t != typeof(String) &&
					t.GetInterface(StringLookup.GetString(-766021303), true) != null);

				//if there is a setter and it is a value type or interface, duplicate it
				if(canWrite)
				{
					if(t == typeof(string) || (!doClone))
					{
						//get the current value.
						currentValue = GetValueFor(mi, this);
						// A null source value is skipped, so the clone keeps what its constructor
						// set.
						if(currentValue == null)
							continue;

						//convert clonable objects into their new type
						if(currentValue is ICloneable)
							currentValue = currentValue.GetType().InvokeMember(StringLookup.GetString(-766021285), 
								BindingFlags.InvokeMethod|BindingFlags.Instance|BindingFlags.Public,
								null,	currentValue,	null);

						//set the value into the method
						SetValueFor(mi, newObj, currentValue);
					}
				}

				//if we want to clone it
				if(doClone)
				{
					//get the current value to work with
					enumerable = (System.Collections.IEnumerable) GetValueFor(mi, this);
					if(enumerable != null)
					{
						//if the current type is a collection
						if(t.GetInterface(StringLookup.GetString(-766021289), true) != null)
						{
							// An empty source list is skipped, so the clone keeps its own list,
							// which may be null.
							if(((System.Collections.IList) enumerable).Count > 0)
							{
								//get the type of the collection so we can build a new one
								interfaceType = enumerable.GetType();

								//see if there is a new collection already
								collection2 = (System.Collections.IList) GetValueFor(mi, newObj);

								// These locals are shared across members and reset here. When the
								// new object already has a collection, copies are appended after
								// anything its constructor put there.
								isArray = false;
								isReadOnly = false;
								size = 0;

								//if the collection already exists, figure out what we can do w it
								if (collection2 != null)
								{
									//see what kind of collection we have
									if(enumerable is Array)
									{
										isArray = true;
										Array a = (Array) enumerable;
										// Array.IsFixedSize is true for every array, so arrays
										// always take the sized-constructor branch below.
										isReadOnly = a.IsFixedSize;
										size = a.Length;
									}
								}
								else  //so we can build a new one if none exists already
								{
									//see what kind of collection we have
									if(enumerable is Array)
									{
										isArray = true;
										Array a = (Array) enumerable;
										isReadOnly = a.IsFixedSize;
										size = a.Length;
									}

									//create a new array if one does not exist
									if(isReadOnly)
									{
										// Built with the source length; a 4-element source gives
										// indexes 0 to 3. Elements skipped as not cloneable leave
										// trailing slots at their default value.
										collection2 = (System.Collections.IList) System.Activator.CreateInstance(interfaceType, new object[] {size});
									}
										//create a new collection if one does not exist
										//only create it if it has an empty constructor
									else if (interfaceType.GetConstructor(BindingFlags.NonPublic|
										BindingFlags.Instance |	BindingFlags.Public, null, new Type[] {}, null) != null)
									{
										// A collection type without a parameterless constructor
										// leaves collection2 null, and the member is skipped.
										collection2 = (System.Collections.IList) System.Activator.CreateInstance(interfaceType, true);
									}

									//do not try and do a value type update if there is no colleciton created
									//as when an Array is not created if the type cannot be instantiated
									if(collection2 == null)
										continue;

									//set the value into the property
									SetValueFor(mi, newObj, collection2);
								}
								
								//if it is a batchUpdate, we want to be sure and run all the add() 
								//methods at once
								bool isUpdatable = IsUpdatable(interfaceType);
								//we have to keep track of what array/collection index we are adding to
								count = 0;

								//for every value in the current collection
								foreach(Object o in enumerable)
								{
									//clone the object if we have to
									if (o is ValueType || o is String)
										currentNewValue = o;
									else if (o is ICloneable)
										currentNewValue = o.GetType().InvokeMember(StringLookup.GetString(-766021285), 
											BindingFlags.InvokeMethod|BindingFlags.Instance|BindingFlags.Public,
											null,	o,	null);
									else // this is an object and does not itself implement ICloneable interface
										continue;

									//add the object to the collection, this may or may not be an updateable type
									if(isUpdatable)
									{
										// For types matched by IsUpdatable, elements go through a
										// public method invoked by name instead of IList.Add.
										interfaceType.InvokeMember(StringLookup.GetString(-766025038),
											BindingFlags.InvokeMethod|BindingFlags.Instance|BindingFlags.Public,
											null,	collection2,	new object[] {currentNewValue});
									}
									else //not an updatable collection
									{
										// Arrays are filled by position through count; other lists
										// grow through Add.
										if(isArray)
											collection2[count++] = currentNewValue;
										else
											collection2.Add(currentNewValue);
									}
								}
							}
						}
							//If it is a dictionary
						else if (t.GetInterface(StringLookup.GetString(-766021277), true) != null)
						{
							#region Dictionary
							// Entries go into the dictionary the new object already holds; if it
							// holds none and the member is writable, a new one of the source's
							// type is created and assigned. A key already present in it makes
							// Add throw. Keys are shared, not cloned.
							System.Collections.IDictionary newCollection = 
								(System.Collections.IDictionary) GetValueFor(mi, newObj);
						
							//if it has entries
							if(((System.Collections.IDictionary) enumerable).Count > 0)
							{
								//build a new dictionary if none exists already
								if(newCollection == null)
								{
									if(!canWrite || enumerable.GetType().GetConstructor(BindingFlags.NonPublic|
										BindingFlags.Instance |	BindingFlags.Public, null, new Type[] {}, null) == null)
										continue;
									newCollection = (System.Collections.IDictionary) System.Activator.CreateInstance(enumerable.GetType(), true);
									SetValueFor(mi, newObj, newCollection);
								}

								//for every item in the enumeration
								foreach(System.Collections.DictionaryEntry de in enumerable)
								{
									//the element is a value type or a string, we do not have to clone
									if(de.Value is ValueType || de.Value is String)
										currentNewValue = de.Value;
										// clone the value
									else if(de.Value is ICloneable)
										currentNewValue = de.Value.GetType().InvokeMember(StringLookup.GetString(-766021285), 
											BindingFlags.InvokeMethod|BindingFlags.Instance|BindingFlags.Public,
											null,	de.Value, null);
										//this is not Clonenable, move on to the next item
									else
										continue;

									//replicate the value from the old collection into the new one
									newCollection.Add(de.Key, currentNewValue);
								}
							}
							#endregion
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null for members that are neither properties nor fields.
		/// </summary>
		private object GetValueFor(MemberInfo mi, object obj)
		{
			object currentValue = null;
			if(mi is PropertyInfo)
				currentValue = ((PropertyInfo) mi).GetValue(obj, null);
			else if (mi is FieldInfo)
				currentValue = ((FieldInfo) mi).GetValue(obj);

			return currentValue;
		}

		private bool IsUpdatable(Type type)
		{
			Type t;
			for(t=type; t != null; t = t.BaseType)
			{
				// Walks the type and each base type until BaseType is null, matching on the GUID
				// of ListOfMutableObjects<MutableObject>.
				if(t.GUID == typeof(ListOfMutableObjects<MutableObject>).GUID)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Does nothing for members that are neither properties nor fields.
		/// </summary>
		private void SetValueFor(MemberInfo mi, object obj, object newValue)
		{
			if(mi is PropertyInfo)
				((PropertyInfo) mi).SetValue(obj, newValue, null);
			else if (mi is FieldInfo)
				((FieldInfo) mi).SetValue(obj, newValue);
		}
		#endregion
	}
}
