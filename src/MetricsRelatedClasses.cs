/*
 * Serializable data types for test parameters: a named typed definition, a unit with its SI
 * factor, a value held in a chosen unit, and an abstract base for parameter objects that report
 * changes. UserValueUnit stores the user's number and unit index and derives SIValue as number
 * times the unit's coefficient. It raises an IsOverLimit change whenever an input to the limit
 * check flips the result. The unit list, limits and error messages are not serialized and are
 * reset on loading, so units must be added again before the stored unit index is usable.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;


namespace RalneLio
{
	[Serializable]
	public class Definition<T>
	{
		private string name;
		private T type;
		
		public Definition(string nname, T ntype){
			name = nname;
			type = ntype;
		}
		
		public string Name{
			get{return name;}
		}
		
		public T Type{
			get{return type;}
		}
	}
	
	[Serializable]
	public class Unit
	{
		private double siCoeff;
		private string name;
		/// <summary>
		/// Compares against the raw stored name, without the brackets that Name adds.
		/// </summary>
		public static Predicate<Unit> findName(string name){
			return delegate(Unit u){return u.name == name;};
		}
		
		public Unit(double ncoeff, string nname){
			SICoeff = ncoeff;
			Name = nname;
		}
		
		public double SICoeff{
			get{return siCoeff;}
			protected set{siCoeff = value;}
		}
		
		public string Name{
			// A unit stored as "kg" reads back as "[kg]"; SetUserValue trims brackets and spaces,
			// so either form finds it.
			get{return "["+name+"]";}
			protected set{name = value;}
		}
	}

	[Serializable]
	public class UserValueUnit: INotifyPropertyChanged{
		[field:NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		
		[NonSerialized]
		BindingList<Unit> listUnits;

		double siValue = 0;
		double userValue = 0;
		int userUnit = 0;
		bool isActive = false;
		
		[NonSerialized]
		double min = 0;
		[NonSerialized]
		double max = 0;
		[NonSerialized]
		string errormin="";
		[NonSerialized]
		string errormax="";
		[NonSerialized]
		bool isLimitedActive = false;
		
		protected void NotifyPropertyChanged(object sender, string info){
			if(PropertyChanged != null){
				PropertyChanged(sender, new PropertyChangedEventArgs(info));
			}
		}
		
		/// <summary>
		/// Switching the limit off first keeps IsOverLimit false while Min and Max change, so
		/// neither setter raises anything. Re-enabling then raises at most one IsOverLimit change.
		/// </summary>
		public void ActivateLimit(double dmin, double dmax){
			IsLimitedActive = false;
			Min = dmin;
			Max = dmax;
			IsLimitedActive = true;
		}
		
		public void SetErrorMessages(string errmin, string errmax){
			errormin = errmin;
			errormax = errmax;
		}
		
		public UserValueUnit(){
			listUnits = new BindingList<Unit>();
		}
		
		[OnDeserializing()]
		internal void OnDeserializingMethod(StreamingContext context){
			// Constructors do not run on deserialization, so the non-serialized fields are rebuilt
			// here. userUnit keeps its stored index, so units must be re-added in the same order
			// to point at the same unit.
			listUnits = new BindingList<Unit>();
			min = 0;
			max = 0;
			errormin = "";
			errormax = "";
			isLimitedActive = false;
		}
		
		public override string ToString()
		{
			return String.Format("{0:0.00} {1}", UserValue, UserUnitName);
		}
		
		/// <summary>
		/// Names are compared raw, so a duplicate returns false. Once the stored index falls inside
		/// the list, reassigning UserUnitName recomputes SIValue. For example, with userUnit 1 this
		/// happens on the second AddUnit.
		/// </summary>
		public bool AddUnit(string name, double value){
			Unit[] arruniq = new Unit[UserUnits.Count];
			UserUnits.CopyTo(arruniq, 0);
			List<Unit> created = new List<Unit>(arruniq);
			if(created.FindIndex(Unit.findName(name)) != -1)
				return false;
			listUnits.Add(new Unit(value, name));
			if(userUnit < UserUnits.Count)
				UserUnitName = UserUnitName;
			return true;
		}
		
		/// <summary>
		/// Returns false and changes nothing when there are no units or the name is unknown. Value
		/// 5 in a unit with coefficient 0.001 gives SIValue 0.005.
		/// </summary>
		public bool SetUserValue(double value, string unit){
			if(listUnits.Count == 0)
				return false;
			unit = unit.TrimStart(' ', '[');
			unit = unit.TrimEnd(' ', ']');
			Unit[] arruniq = new Unit[UserUnits.Count];
			UserUnits.CopyTo(arruniq, 0);
			List<Unit> created = new List<Unit>(arruniq);
			int i = created.FindIndex(Unit.findName(unit));
			if( i == -1)
				return false;
			SIValue = value*listUnits[i].SICoeff;
			userValue = value;
			userUnit = i;
			return true;
		}
		
		public string Error
		{
			get{
			   // Only checked while over limit: an empty or reversed range (Min >= Max) reports
			   // the range message first, then the message for the side exceeded.
			   if(IsOverLimit){
					if(Min >= Max)
						return "Nieprawidłowy przedział";
					if(SIValue > Max){
						return errormax;
					}
					if(SIValue < Min){
						return errormin;
					}
			   }
			   return "";
			}
		}
		
		public double Min
		{
			get{return min;}
			set{
			  if(Min != value){
				  bool wasOverLimit = IsOverLimit;
				  min = value;
				  if(wasOverLimit!=IsOverLimit)
					NotifyPropertyChanged(this, "IsOverLimit");
			  }
			}
		}
		
		public double Max
		{
			get{return max;}
			set{
			  if(Max != value){
				  bool wasOverLimit = IsOverLimit;
				  max = value;
				  if(wasOverLimit!=IsOverLimit)
					NotifyPropertyChanged(this, "IsOverLimit");
			  }
			}
		}
		
		//не сериализуется
		public bool IsOverLimit{
			// The comparisons are strict, so a value equal to Min or Max counts as inside the
			// range.
			get{return IsActive && IsLimitedActive && (SIValue > Max || SIValue < Min);}
		}
		
		public bool IsLimitedActive{
			get{return isLimitedActive;}
			set{
			  if(isLimitedActive != value)
			  {
				  bool wasOverLimit = IsOverLimit;
				  isLimitedActive = value;
				  if(wasOverLimit!=IsOverLimit)
					NotifyPropertyChanged(this, "IsOverLimit");
			  }
			}
		}
		
		public bool IsActive{
			get{return isActive;}
			set{
			  if(isActive != value){
				  bool wasOverLimit = IsOverLimit;
				  isActive = value;
				  NotifyPropertyChanged(this, "IsActive");
				  if(wasOverLimit!=IsOverLimit)
					NotifyPropertyChanged(this, "IsOverLimit");
			  }
			}
		}
		
		public double SIValue{
			get{return siValue;}
			protected set{
			  if(siValue != value){
				  bool wasOverLimit = IsOverLimit;
				  siValue = value;
				  // SIValue changes are announced only while active, but IsOverLimit is announced
				  // whenever its result flips.
				  if(IsActive){ NotifyPropertyChanged(this, "SIValue"); }
				  if(wasOverLimit!=IsOverLimit)
					NotifyPropertyChanged(this, "IsOverLimit");
			  }
			}
		}
		
		public double UserValue{
			get{return userValue;}
			set{
				userValue = value;
				// Reapplies the current unit so SIValue follows the new number; at least one unit
				// must exist or the indexing throws.
				SetUserValue(userValue, listUnits[userUnit].Name);
			}
		}
		
		public string UserUnitName{
			get{return listUnits[userUnit].Name;}
			set{
				SetUserValue(userValue, value);
				if(IsActive){ NotifyPropertyChanged(this, "UserUnitName");}
			}
		}
		
		public Unit UserUnit{
			get{return listUnits[userUnit];}
		}
		
		public BindingList<Unit> UserUnits
		{
			get{return listUnits;}
		}
	}
	
	
	[Serializable]
	public abstract class BasePropertyChanged: INotifyPropertyChanged{
		[field:NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		[NonSerialized]
		public TestParams parent;
		
		public abstract void Validate();
		public abstract void FillParamTree(SpecialTree<Parameter> tpr, SpecialTreeNode<Parameter> node);
		public abstract string GetInfo();
		public abstract bool IsEnabled{ get; }
		public abstract bool IsEditabled{ get; }
		protected void NotifyPropertyChanged(object sender, string info){
			if(PropertyChanged != null){
				PropertyChanged(sender, new PropertyChangedEventArgs(info));
			}
		}
		
		
		public BasePropertyChanged(TestParams parparent){
			parent = parparent;
		}
		 
		public TestParams Parent{
			get{return parent;}
			// Unlike the constructor, setting Parent reruns the subclass's Validate. parent is not
			// serialized, so it is null after loading until set again.
			set{
				parent = value;
				Validate();
			}
		}
	}
}
