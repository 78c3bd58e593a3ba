// Part of the IDE stand-in: lets a small class of the stand-in stand for a big EnvDTE interface.
// A call of an interface member goes to the class's public method of the same name and number
// of parameters (a property X answers get_X and set_X); what the add-in hands in is unwrapped,
// what it gets back is wrapped.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace DevEnv
{
	public class Stand : RealProxy, IRemotingTypeInfo
	{
		private static readonly ConditionalWeakTable<object, object> proxies = new ConditionalWeakTable<object, object>();
		private readonly object target;

		private Stand( object target ) : base( typeof( IDisposable ) )
		{
			this.target = target;
		}

		/// <summary>
		/// The one proxy of a stand-in object, which casts to any interface; other values stay.
		/// </summary>
		public static object Wrap( object value )
		{
			if( value == null || value.GetType().Assembly != typeof( Stand ).Assembly )
				return value;
			return proxies.GetValue( value, v => new Stand( v ).GetTransparentProxy() );
		}

		public static object Unwrap( object value )
		{
			Stand stand = value != null && RemotingServices.IsTransparentProxy( value )
				? RemotingServices.GetRealProxy( value ) as Stand : null;
			return stand == null ? value : stand.target;
		}

		public string TypeName
		{
			get { return target.GetType().FullName; }
			set { }
		}

		public bool CanCastTo( Type type, object o )
		{
			return type.IsInterface;
		}

		public override IMessage Invoke( IMessage msg )
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			MethodInfo method = Array.Find( target.GetType().GetMethods(),
				m => m.Name == call.MethodName && m.GetParameters().Length == call.ArgCount );
			if( method == null )
				return new ReturnMessage( new NotImplementedException( "The IDE stand-in has no " + call.MethodName ), call );

			object[] args = Array.ConvertAll( call.Args, Unwrap );
			try
			{
				object result = Wrap( method.Invoke( target, args ) );
				return new ReturnMessage( result, Array.ConvertAll( args, Wrap ), args.Length, call.LogicalCallContext, call );
			}
			catch( TargetInvocationException e )
			{
				return new ReturnMessage( e.InnerException, call );
			}
		}
	}
}
