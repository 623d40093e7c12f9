/*
 * Interprets a line-based command language against the live scene. Each line is split into words,
 * checked against the usage table for a known name and a minimum word count, then handed to Host
 * or to reflection helpers. Objects are named by slash paths and members by dotted names over
 * fields and properties of any visibility. Values are read and printed in invariant-culture text
 * forms shared by TryParse and Show. Errors are reported per line and do not stop Run; only quit
 * ends it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>
	/// The editor's part: reads one command a line and does it on the running scene (see README, "Start").
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// Prints each command as "> command" before doing it (set when the commands come from a file or a pipe).
		/// </summary>
		public static bool echo;

		/// <summary>
		/// Marks input the user got wrong. Execute prints only its message, whereas other
		/// exceptions are printed with their type name.
		/// </summary>
		class Unreadable : Exception { public Unreadable( string why ) : base( why ) { } }

		/// <summary>
		/// DeclaredOnly limits each lookup to one type. Callers walk the base types themselves with
		/// TypeAndBases, so private members declared in base classes are found too.
		/// </summary>
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;
		/// <summary>
		/// Serves both as the list of valid commands and as their minimum word count, since words
		/// outside brackets count as required. Example: "set Obj/Comp.member value" requires three
		/// words.
		/// </summary>
		static readonly Dictionary<string, string> usage = new Dictionary<string, string>
		{
			{ "frames", "frames [N]" }, { "set", "set Obj/Comp.member value" }, { "get", "get Obj/Comp.member" },
			{ "call", "call Obj/Comp.Method [args]" }, { "send", "send Obj Message [arg]" }, { "new", "new Path" },
			{ "add", "add Obj Comp" }, { "active", "active Obj true/false" }, { "destroy", "destroy Obj" },
			{ "key", "key KeyCode[+KeyCode] [N]" }, { "axis", "axis Name value" }, { "button", "button Name true/false" },
			{ "mouse", "mouse x y [0/1/2 down/up]" }, { "touch", "touch begin/move/end id x y" }, { "gui", "gui" },
			{ "guiclick", "guiclick text" }, { "tree", "tree" }, { "show", "show Obj" }, { "platform", "platform RuntimePlatform" }, { "quit", "quit" },
		};

		public static void Run( TextReader input )
		{
			string line;
			while( ( line = input.ReadLine() ) != null && Execute( line ) )
			{
			}
		}

		/// <summary>
		/// Does one command line; false once it is "quit".
		/// </summary>
		public static bool Execute( string line )
		{
			var a = Split( line );
			// Blank and comment-only lines do nothing and are not echoed.
			if( a.Count == 0 )
				return true;
			if( echo )
				Console.WriteLine( "> " + line.Trim() );
			// Command names are case-insensitive; arguments keep their case.
			var command = a[0].ToLowerInvariant();
			try
			{
				string form;
				if( !usage.TryGetValue( command, out form ) )
					throw new Unreadable( "unknown command " + a[0] + "; commands: " + string.Join( ", ", usage.Keys ) );
				// The command word itself counts, matching a[0]. A bracketed group split by spaces
				// is excluded at both ends. Example: "mouse x y [0/1/2 down/up]" requires three
				// words.
				if( a.Count < form.Split( ' ' ).Count( w => !w.StartsWith( "[" ) && !w.EndsWith( "]" ) ) )
					throw new Unreadable( "usage: " + form );
				// Everything after the path, rejoined with single spaces, so a set value may span
				// several words.
				var rest = string.Join( " ", a.Skip( 2 ) );
				switch( command )
				{
					case "frames": Host.Frames( a.Count > 1 ? (int)Parse( a[1], typeof( int ) ) : 1 ); break;
					case "set": Set( a[1], rest ); break;
					case "get": Console.WriteLine( a[1] + " = " + Show( Get( a[1] ) ) ); break;
					case "call": Call( a[1], a.Skip( 2 ).ToArray() ); break;
					case "send": Send( Find( a[1] ), a[2], a.Count > 3 ? string.Join( " ", a.Skip( 3 ) ) : null ); break;
					case "new": New( a[1] ); break;
					case "add": Find( a[1] ).AddComponent( ComponentType( a[2] ) ); break;
					case "active": Find( a[1] ).SetActive( (bool)Parse( a[2], typeof( bool ) ) ); break;
					case "destroy": Object.DestroyImmediate( Find( a[1] ) ); break;
					case "key": Key( a[1], a.Count > 2 ? (int)Parse( a[2], typeof( int ) ) : 1 ); break;
					case "axis": Host.SetAxis( a[1], (float)Parse( a[2], typeof( float ) ) ); break;
					case "button": Host.SetButton( a[1], (bool)Parse( a[2], typeof( bool ) ) ); break;
					case "mouse": Mouse( a ); break;
					case "touch": Touch( a ); break;
					case "gui":
						foreach( var d in Host.lastGUI )
							Console.WriteLine( d.kind + " " + Show( d.rect ) + " " + d.text );
						break;
					case "guiclick": Host.PressGUI( string.Join( " ", a.Skip( 1 ) ) ); Host.Frame(); break;
					case "tree":
						foreach( var root in Host.objects.Where( o => o.transform.parent == null ).ToList() )
							Tree( root, 0 );
						break;
					case "show": ShowObject( Find( a[1] ) ); break;
					case "platform": Host.SetPlatform( (RuntimePlatform)Parse( a[1], typeof( RuntimePlatform ) ) ); break;
					case "quit": return false;
				}
			}
			catch( Unreadable e )
			{
				Console.WriteLine( "? " + e.Message );
			}
			catch( TargetInvocationException e )
			{
				Debug.LogException( e.InnerException );
			}
			catch( Exception e )
			{
				Console.WriteLine( "? " + command + ": " + e.GetType().Name + ": " + e.Message );
			}
			return true;
		}

		// Words split on blanks; "a b" is one word; a word starting with # ends the line.
		static List<string> Split( string line )
		{
			var words = new List<string>();
			// An unclosed quote takes the rest of the line, and quotes or # inside a word stay as
			// text. Example: set A/B.c "x y" # z gives set, A/B.c, x y.
			for( int i = 0; i < line.Length; )
			{
				if( char.IsWhiteSpace( line[i] ) )
					i++;
				else if( line[i] == '"' )
				{
					int end = line.IndexOf( '"', i + 1 );
					if( end < 0 )
						end = line.Length;
					words.Add( line.Substring( i + 1, end - i - 1 ) );
					i = end + 1;
				}
				else if( line[i] == '#' )
					break;
				else
				{
					int end = i;
					while( end < line.Length && !char.IsWhiteSpace( line[end] ) )
						end++;
					words.Add( line.Substring( i, end - i ) );
					i = end;
				}
			}
			return words;
		}

		static GameObject Find( string path )
		{
			var go = Host.Find( path );
			if( go == null )
				throw new Unreadable( "no object " + path );
			return go;
		}

		static string PathOf( GameObject go )
		{
			return go.transform.parent == null ? go.name : PathOf( go.transform.parent.gameObject ) + "/" + go.name;
		}

		/// <summary>
		/// The name GameObject selects the object itself. A component whose own class matches is
		/// preferred over one matching only through a base class or interface, and within each pass
		/// the first component wins.
		/// </summary>
		static object FindComponent( GameObject go, string name )
		{
			if( name == "GameObject" )
				return go;
			var all = go.GetComponents( typeof( Component ) );
			return all.FirstOrDefault( c => c.GetType().Name == name || c.GetType().FullName == name )
				?? all.FirstOrDefault( c => TypeAndBases( c.GetType() ).Concat( c.GetType().GetInterfaces() ).Any( t => t.Name == name || t.FullName == name ) );
		}

		static IEnumerable<Type> TypeAndBases( Type t )
		{
			for( ; t != null; t = t.BaseType )
				yield return t;
		}

		// "World/Sun/Light.color.r": the object World/Sun, its component Light, then the members color, r.
		static object Target( string path, out string[] members )
		{
			int slash = path.LastIndexOf( '/' );
			if( slash < 0 || path.IndexOf( '.', slash ) < 0 )
				throw new Unreadable( "expected Obj/Comp.member, got " + path );
			var go = Find( path.Substring( 0, slash ) );
			var tail = path.Substring( slash + 1 );
			// Tries each dot as the end of the component name, shortest first, so dotted full
			// names work. Example: tail "Sys.Light.color" tries Sys, then Sys.Light, leaving
			// members [color].
			for( int dot = tail.IndexOf( '.' ); dot > 0; dot = tail.IndexOf( '.', dot + 1 ) )
			{
				var c = FindComponent( go, tail.Substring( 0, dot ) );
				if( c != null )
				{
					members = tail.Substring( dot + 1 ).Split( '.' );
					return c;
				}
			}
			throw new Unreadable( "no component " + tail.Substring( 0, Math.Max( 0, tail.IndexOf( '.' ) ) ) + " on " + go.name + " (it has "
				+ string.Join( ", ", go.GetComponents( typeof( Component ) ).Select( c => c.GetType().Name ) ) + ")" );
		}

		/// <summary>
		/// Searches the most derived type first, so a member hiding a base one wins. Fields are
		/// tried before properties at each level, and indexers are skipped.
		/// </summary>
		static MemberInfo Member( object owner, string name )
		{
			foreach( var t in TypeAndBases( owner.GetType() ) )
			{
				var m = (MemberInfo)t.GetField( name, Members ) ?? t.GetProperties( Members ).FirstOrDefault( p => p.Name == name && p.GetIndexParameters().Length == 0 );
				if( m != null )
					return m;
			}
			throw new Unreadable( "no field or property " + name + " in " + owner.GetType().Name );
		}

		static Type TypeOf( MemberInfo m ) { return m is FieldInfo ? ( (FieldInfo)m ).FieldType : ( (PropertyInfo)m ).PropertyType; }

		static object Value( object owner, MemberInfo m )
		{
			if( m is PropertyInfo && !( (PropertyInfo)m ).CanRead )
				throw new Unreadable( m.Name + " cannot be read" );
			return m is FieldInfo ? ( (FieldInfo)m ).GetValue( owner ) : ( (PropertyInfo)m ).GetValue( owner );
		}

		/// <summary>
		/// Each intermediate value must be non-null, including destroyed Unity objects, so a broken
		/// chain names the member where it broke.
		/// </summary>
		static object Walk( object o, IEnumerable<string> members )
		{
			foreach( var name in members )
			{
				o = Value( o, Member( o, name ) );
				if( IsNull( o ) )
					throw new Unreadable( name + " is null" );
			}
			return o;
		}

		static object Get( string path )
		{
			string[] members;
			var o = Target( path, out members );
			// Walks every member but the last, then reads the last from what it reached. That
			// final value may itself be null.
			var m = Member( o = Walk( o, members.Take( members.Length - 1 ) ), members.Last() );
			return Value( o, m );
		}

		static void Set( string path, string text )
		{
			string[] members;
			SetMember( Target( path, out members ), members, 0, text );
		}

		// Sets owner.members[i..]; a struct on the way (position.x) is written back to its owner.
		static void SetMember( object owner, string[] members, int i, string text )
		{
			var m = Member( owner, members[i] );
			object value;
			if( i < members.Length - 1 )
			{
				value = Value( owner, m );
				if( IsNull( value ) )
					throw new Unreadable( members[i] + " is null" );
				SetMember( value, members, i + 1, text );
				// A reference-type child was changed in place, so its owner needs no write. A
				// struct came back as a boxed copy and must be stored back. Example: for
				// position.x, x is set on the Vector3 copy, which is then assigned to position.
				if( !value.GetType().IsValueType )
					return;
			}
			else
				value = Parse( text, TypeOf( m ) );
			if( m is FieldInfo )
				( (FieldInfo)m ).SetValue( owner, value );
			else if( ( (PropertyInfo)m ).CanWrite )
				( (PropertyInfo)m ).SetValue( owner, value );
			else
				throw new Unreadable( m.Name + " is read-only" );
		}

		static void Call( string path, string[] args )
		{
			string[] members;
			var o = Walk( Target( path, out members ), members.Take( members.Length - 1 ) );
			var name = members.Last();
			// Candidates are the non-generic overloads in any base type that accept this many
			// arguments once defaulted parameters are counted. Example: M(int a, float b = 1)
			// accepts one or two.
			var methods = TypeAndBases( o.GetType() ).SelectMany( t => t.GetMethods( Members ) )
				.Where( m => m.Name == name && !m.ContainsGenericParameters && args.Length <= m.GetParameters().Length
					&& args.Length >= m.GetParameters().Count( p => !p.HasDefaultValue ) ).ToList();
			if( methods.Count == 0 )
				throw new Unreadable( "no method " + name + " with " + args.Length + " argument(s) in " + o.GetType().Name );
			// Overloads are tried in the order reflection lists them; the first whose arguments
			// all parse is invoked and the rest are ignored.
			foreach( var m in methods )
			{
				var ps = m.GetParameters();
				var values = new object[ps.Length];
				int i = 0;
				// Parameters past the given arguments get Type.Missing, so Invoke uses their
				// defaults. The loop stops at the first argument that does not parse, and that
				// overload is skipped.
				for( ; i < ps.Length && ( i >= args.Length || TryParse( args[i], ps[i].ParameterType, out values[i] ) ); i++ )
					if( i >= args.Length )
						values[i] = Type.Missing;
				if( i < ps.Length )
					continue;
				var result = m.Invoke( o, values );
				if( m.ReturnType != typeof( void ) )
					Console.WriteLine( Show( result ) );
				return;
			}
			throw new Unreadable( "cannot read the arguments for " + string.Join( " or ", methods.Select( m =>
				name + "(" + string.Join( ", ", m.GetParameters().Select( p => p.ParameterType.Name ) ) + ")" ) ) );
		}

		static void Send( GameObject go, string message, string arg )
		{
			if( arg == null )
			{
				go.SendMessage( message );
				return;
			}
			// With an argument, the parameter type of the first one-parameter method of that name
			// on any component decides how the text is parsed. When there is none, the text is
			// parsed loosely as object.
			var ps = go.GetComponents( typeof( Component ) ).SelectMany( c => TypeAndBases( c.GetType() ) ).SelectMany( t => t.GetMethods( Members ) )
				.Where( m => m.Name == message && m.GetParameters().Length == 1 ).Select( m => m.GetParameters()[0].ParameterType ).FirstOrDefault();
			go.SendMessage( message, Parse( arg, ps ?? typeof( object ) ) );
		}

		static void New( string path )
		{
			int slash = path.LastIndexOf( '/' );
			// A name without a slash makes a root object; otherwise the parent must already exist.
			var parent = slash < 0 ? null : Find( path.Substring( 0, slash ) );
			var go = new GameObject( path.Substring( slash + 1 ) );
			if( parent != null )
				go.transform.parent = parent.transform;
		}

		static Type ComponentType( string name )
		{
			var found = Assemblies().SelectMany( Types ).Where( t => typeof( Component ).IsAssignableFrom( t ) && !t.IsAbstract
				&& ( t.FullName == name || t.Name == name ) ).ToList();
			// An exact full name settles a clash between types sharing a short name. A short name
			// matching several types is rejected, listing their full names.
			if( found.Count > 1 && found.Any( t => t.FullName == name ) )
				found = found.Where( t => t.FullName == name ).ToList();
			if( found.Count == 0 )
				throw new Unreadable( "no component type " + name );
			if( found.Count > 1 )
				throw new Unreadable( name + " is ambiguous: " + string.Join( ", ", found.Select( t => t.FullName ) ) );
			return found[0];
		}

		// The loaded assemblies and every assembly the player refers to, directly or not.
		static IEnumerable<Assembly> Assemblies()
		{
			var all = new Dictionary<string, Assembly>();
			foreach( var x in AppDomain.CurrentDomain.GetAssemblies() )
				all[x.FullName] = x;
			// Walks references from this assembly with a stack, loading any assembly not already
			// known and following the newly loaded ones. A failed load is recorded as null so it
			// is not attempted twice, and nulls are dropped at the end.
			var todo = new Stack<Assembly>( new[] { typeof( Commands ).Assembly } );
			while( todo.Count > 0 )
				foreach( var name in todo.Pop().GetReferencedAssemblies() )
					if( !all.ContainsKey( name.FullName ) )
					{
						try { todo.Push( all[name.FullName] = Assembly.Load( name ) ); }
						catch( Exception ) { all[name.FullName] = null; }
					}
			return all.Values.Where( x => x != null );
		}

		static IEnumerable<Type> Types( Assembly assembly )
		{
			// An assembly with unloadable types still contributes the types that did load.
			try { return assembly.GetTypes(); }
			catch( ReflectionTypeLoadException e ) { return e.Types.Where( t => t != null ); }
		}

		static void Key( string keys, int frames )
		{
			var codes = keys.Split( '+' ).Select( k => (KeyCode)Parse( k, typeof( KeyCode ) ) ).ToList();
			// All keys are set down together, Host.Frames runs the given count, then all are
			// released. Example: "key LeftShift+A 2" holds both keys across two frames.
			codes.ForEach( k => Host.SetKey( k, true ) );
			Host.Frames( frames );
			codes.ForEach( k => Host.SetKey( k, false ) );
		}

		static void Mouse( List<string> a )
		{
			var position = new Vector3( (float)Parse( a[1], typeof( float ) ), (float)Parse( a[2], typeof( float ) ), 0 );
			// Accepts either a bare position or a position with both a button and down/up. A
			// button given without a direction is rejected.
			if( a.Count > 3 && ( a.Count < 5 || a[4] != "down" && a[4] != "up" ) )
				throw new Unreadable( "usage: " + usage["mouse"] );
			Host.SetMouse( position );
			if( a.Count > 3 )
				Host.SetMouseButton( (int)Parse( a[3], typeof( int ) ), a[4] == "down" );
		}

		static void Touch( List<string> a )
		{
			// Accepts the short forms begin, move and end as written, or any TouchPhase name,
			// matched case-insensitively.
			var phases = new Dictionary<string, string> { { "begin", "Began" }, { "move", "Moved" }, { "end", "Ended" } };
			var phase = (TouchPhase)Parse( phases.ContainsKey( a[1] ) ? phases[a[1]] : a[1], typeof( TouchPhase ) );
			Host.Touch( phase, (int)Parse( a[2], typeof( int ) ), new Vector2( (float)Parse( a[3], typeof( float ) ), (float)Parse( a[4], typeof( float ) ) ) );
		}

		static IEnumerable<GameObject> Children( GameObject go )
		{
			return Enumerable.Range( 0, go.transform.childCount ).Select( i => go.transform.GetChild( i ).gameObject ).ToList();
		}

		static void Tree( GameObject go, int depth )
		{
			Console.WriteLine( new string( ' ', 2 * depth ) + go.name + ( go.activeSelf ? " [active] " : " [inactive] " ) + Show( go.transform.position ) );
			foreach( var child in Children( go ) )
				Tree( child, depth + 1 );
		}

		// The object as the inspector shows it: transform, then each component with its serialized fields.
		static void ShowObject( GameObject go )
		{
			var t = go.transform;
			Console.WriteLine( PathOf( go ) + ( go.activeSelf ? " [active]" : " [inactive]" ) + ( go.activeInHierarchy ? "" : " (not in hierarchy)" ) );
			Console.WriteLine( "  Transform position " + Show( t.position ) + " rotation " + Show( t.eulerAngles ) + " scale " + Show( t.localScale )
				+ " children " + Children( go ).Count() );
			foreach( var c in go.GetComponents( typeof( Component ) ).Where( c => !( c is Transform ) ) )
			{
				Console.WriteLine( "  " + c.GetType().FullName + ( c is Behaviour && !( (Behaviour)c ).enabled ? " [disabled]" : "" ) );
				// Lists only fields declared in types outside UnityEngine's own assembly,
				// base-most type first. Public fields count unless marked NonSerialized; private
				// ones count only with an attribute named SerializeField.
				var fields = TypeAndBases( c.GetType() ).TakeWhile( x => x.Assembly != typeof( Component ).Assembly ).Reverse()
					.SelectMany( x => x.GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly ) )
					.Where( f => f.IsPublic ? !f.IsDefined( typeof( NonSerializedAttribute ) ) : f.GetCustomAttributes( true ).Any( x => x.GetType().Name == "SerializeField" ) );
				foreach( var f in fields )
					Console.WriteLine( "    " + f.Name + " = " + Show( f.GetValue( c ) ) );
			}
		}

		static bool IsNull( object o )
		{
			// A destroyed Unity object is not a null reference but compares equal to null through
			// UnityEngine.Object's operator, which the cast selects.
			return o == null || o is Object && (Object)o == null;
		}

		static string F( float f ) { return f.ToString( inv ); }

		static string Show( object v )
		{
			// Vectors, quaternions, colours and rects print in the comma forms TryParse reads, in
			// invariant culture, so get output for them can be given back to set.
			if( IsNull( v ) )
				return "null";
			if( v is string )
				return (string)v;
			if( v is bool )
				return (bool)v ? "true" : "false";
			if( v is Vector2 ) { var w = (Vector2)v; return F( w.x ) + "," + F( w.y ); }
			if( v is Vector3 ) { var w = (Vector3)v; return F( w.x ) + "," + F( w.y ) + "," + F( w.z ); }
			if( v is Vector4 ) { var w = (Vector4)v; return F( w.x ) + "," + F( w.y ) + "," + F( w.z ) + "," + F( w.w ); }
			if( v is Quaternion ) { var w = (Quaternion)v; return F( w.x ) + "," + F( w.y ) + "," + F( w.z ) + "," + F( w.w ); }
			if( v is Color ) { var w = (Color)v; return F( w.r ) + "," + F( w.g ) + "," + F( w.b ) + "," + F( w.a ); }
			if( v is Rect ) { var w = (Rect)v; return F( w.x ) + "," + F( w.y ) + "," + F( w.width ) + "," + F( w.height ); }
			if( v is GameObject )
				return "@" + PathOf( (GameObject)v );
			if( v is Component )
				return "@" + PathOf( ( (Component)v ).gameObject ) + " (" + v.GetType().Name + ")";
			if( v is IFormattable )
				return ( (IFormattable)v ).ToString( null, inv );
			// Strings and components, including Transform, which enumerates its children, are
			// handled above. Only other collections reach here, and each element is shown
			// recursively.
			if( v is IEnumerable )
				return "[" + string.Join( ", ", ( (IEnumerable)v ).Cast<object>().Select( Show ) ) + "]";
			return v.ToString();
		}

		static object Parse( string text, Type type )
		{
			object value;
			if( !TryParse( text, type, out value ) )
				throw new Unreadable( "cannot read '" + text + "' as " + type.Name );
			return value;
		}

		// The inspector's forms: numbers, true/false, text, enum names, x,y[,z[,w]] vectors, r,g,b[,a] colours, @Path objects.
		static bool TryParse( string s, Type type, out object value )
		{
			value = null;
			var t = Nullable.GetUnderlyingType( type ) ?? type;
			// @Path gives the object itself, or its component of the target type; it fails when
			// the object or the component is missing.
			if( s.StartsWith( "@" ) )
			{
				var go = Host.Find( s.Substring( 1 ) );
				if( go != null && t.IsAssignableFrom( typeof( GameObject ) ) )
					value = go;
				else if( go != null && typeof( Component ).IsAssignableFrom( t ) )
					value = go.GetComponent( t );
				return !IsNull( value );
			}
			if( t == typeof( string ) )
			{
				value = s;
				return true;
			}
			// The text null is accepted only for reference types, leaving value null.
			if( s == "null" && !t.IsValueType )
				return true;
			if( t == typeof( object ) )
			{
				// The first type that parses wins, in this order: 3 becomes an int, 3.5 a float,
				// true a bool, and other text a string.
				foreach( var loose in new[] { typeof( int ), typeof( float ), typeof( bool ), typeof( Vector2 ), typeof( Vector3 ), typeof( Vector4 ), typeof( string ) } )
					if( TryParse( s, loose, out value ) )
						return true;
			}
			if( t.IsEnum )
				return Enum.TryParse( t, s, true, out value );
			if( t.IsPrimitive || t == typeof( decimal ) )
			{
				// Numbers are read in invariant culture, so the decimal point is a dot; any
				// conversion failure, including overflow, returns false.
				try { value = Convert.ChangeType( s, t, inv ); return true; }
				catch( Exception ) { return false; }
			}
			// Anything else must be a comma list of floats whose count fits the target. Color
			// takes three or four, so "1,0,0" is opaque red with alpha 1.
			var parts = s.Split( ',' );
			var n = new float[parts.Length];
			for( int i = 0; i < parts.Length; i++ )
				if( !float.TryParse( parts[i], NumberStyles.Float, inv, out n[i] ) )
					return false;
			if( t == typeof( Vector2 ) && n.Length == 2 )
				value = new Vector2( n[0], n[1] );
			else if( t == typeof( Vector3 ) && n.Length == 3 )
				value = new Vector3( n[0], n[1], n[2] );
			else if( t == typeof( Vector4 ) && n.Length == 4 )
				value = new Vector4( n[0], n[1], n[2], n[3] );
			else if( t == typeof( Quaternion ) && n.Length == 4 )
				value = new Quaternion( n[0], n[1], n[2], n[3] );
			else if( t == typeof( Color ) && ( n.Length == 3 || n.Length == 4 ) )
				value = new Color( n[0], n[1], n[2], n.Length == 4 ? n[3] : 1 );
			else if( t == typeof( Rect ) && n.Length == 4 )
				value = new Rect( n[0], n[1], n[2], n[3] );
			return value != null;
		}
	}
}
