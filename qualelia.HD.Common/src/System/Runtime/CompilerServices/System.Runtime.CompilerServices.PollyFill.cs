namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Allows capturing of the expressions passed to a method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	sealed class CallerArgumentExpressionAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CallerArgumentExpressionAttribute"/> class.
		/// </summary>
		/// <param name="parameterName">The parameter name.</param>
		public CallerArgumentExpressionAttribute(string parameterName)
		{
			// These attributes let newer C# language features compile against .NET Framework 4.8,
			// which lacks these types. The compiler matches them by full name, so the namespace
			// and class names must not change.
			ParameterName = parameterName;
		}

		/// <summary>
		/// Gets the parameter name.
		/// </summary>
		/// <value>
		/// The parameter name.
		/// </value>
		public string ParameterName { get; }
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Indicates that a type should be used as an interpolated string handler.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	sealed class InterpolatedStringHandlerAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InterpolatedStringHandlerAttribute"/> class.
		/// </summary>
		public InterpolatedStringHandlerAttribute()
		{
		}
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Indicates that a method is a module initializer and should be run for the module.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
		/// <summary>
		/// Marks a method that runs once when the module is loaded. It is internal so it cannot
		/// clash with the same type defined in a referenced assembly.
		/// </summary>
		public ModuleInitializerAttribute() { }
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>When applied to a method, indicates that the method should be given a lower overload resolution priority.</summary>
	/// <remarks>
	/// This is intended for use when introducing extension methods that were not part of the original API design,
	/// such that consumers of the API will not accidentally bind to the new overloads in preference of other, "better" overloads.
	///
	/// Method overloads originally designed to be used as extension methods should not generally use this attribute.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class OverloadResolutionPriorityAttribute : Attribute
	{
		/// <summary>
		/// The priority of the attributed method.
		/// </summary>
		public int Priority { get; }

		/// <summary>
		/// Initializes a new instance of <see cref="OverloadResolutionPriorityAttribute"/>.
		/// </summary>
		/// <param name="priority">
		/// The priority to attribute to the method.
		/// </param>
		public OverloadResolutionPriorityAttribute(int priority)
		{
			// Higher numbers win during overload resolution; the default priority is 0. The
			// compiler reads the value from this property.
			Priority = priority;
		}
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Indicates that a parameter is a collection of values.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	sealed class ParamCollectionAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParamCollectionAttribute"/> class.
		/// </summary>
		public ParamCollectionAttribute() { }
	}
}

namespace System.Runtime.CompilerServices
{
	/// <summary>
	///  Marks a parameter that requires a location, as used for ref readonly parameters.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	sealed class RequiresLocationAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RequiresLocationAttribute"/> class.
		/// </summary>
		public RequiresLocationAttribute()
		{
		}
	}
}


namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that <see langword="null"/> is allowed as an input even if the corresponding type disallows it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class AllowNullAttribute : Attribute
	{
		/// <summary>
		/// Nullable-analysis attributes are read by the compiler only. They have no effect at run
		/// time and add no checks.
		/// </summary>
		public AllowNullAttribute() { }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that an argument passed to the attributed parameter must be a constant.
	/// </summary>
	/// <remarks>
	/// Only intrinsic types are considered constant at the moment.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class ConstantExpectedAttribute : Attribute
	{
		/// <summary>
		/// Gets or sets the minimum bound (inclusive) for a numeric constant.
		/// </summary>
		public object? Min { get; set; }

		/// <summary>
		/// Gets or sets the maximum bound (inclusive) for a numeric constant.
		/// </summary>
		public object? Max { get; set; }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that <see langword="null"/> is disallowed as an input even if the corresponding type allows it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class DisallowNullAttribute : Attribute
	{
		/// <summary>
		/// Compile-time warning hint only; passing null is still possible at run time.
		/// </summary>
		public DisallowNullAttribute() { }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that the method will not return if the associated Boolean parameter is passed the specified value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class DoesNotReturnIfAttribute : Attribute
	{
		/// <summary>Initializes the attribute with the specified parameter value.</summary>
		/// <param name="parameterValue">
		/// The condition parameter value. Code after the method is considered unreachable
		/// by diagnostics if the argument to the associated parameter matches this value.
		/// </param>
		public DoesNotReturnIfAttribute(bool parameterValue) => ParameterValue = parameterValue;

		/// <summary>Gets the condition parameter value.</summary>
		public bool ParameterValue { get; }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that the constructor sets all required members of the current type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class SetsRequiredMembersAttribute : Attribute
	{
		/// <summary>
		/// Initializes the attribute.
		/// </summary>
		public SetsRequiredMembersAttribute() { }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that an output may be <see langword="null"/> even if the corresponding type disallows it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.ReturnValue, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class MaybeNullAttribute : Attribute
	{
		/// <summary>
		/// The compiler recognizes MaybeNull and MaybeNullWhen only by name; both must stay in this
		/// namespace.
		/// </summary>
		public MaybeNullAttribute() { }
	}

	/// <summary>
	/// Specifies that when a method returns <see cref="ReturnValue"/>, the parameter may be <see langword="null"/>
	/// even if the corresponding type disallows it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class MaybeNullWhenAttribute : Attribute
	{
		/// <summary>Initializes the attribute with the specified return value condition.</summary>
		/// <param name="returnValue">
		/// The return value condition. If the method returns this value, the associated parameter may be <see langword="null"/>.
		/// </param>
		public MaybeNullWhenAttribute(bool returnValue) => ReturnValue = returnValue;

		/// <summary>Gets the return value condition.</summary>
		public bool ReturnValue { get; }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that an output will not be <see langword="null"/> even if the corresponding type allows it.
	/// Specifies that an input argument was not <see langword="null"/> when the call returns.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class NotNullAttribute : Attribute
	{
		/// <summary>
		/// Describes nullability after a call. The compiler trusts it without verifying the method
		/// body.
		/// </summary>
		public NotNullAttribute() { }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that the output will be non-<see langword="null"/> if the
	/// named parameter is non-<see langword="null"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = true, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class NotNullIfNotNullAttribute : Attribute
	{
		/// <summary> Initializes the attribute with the associated parameter name. </summary>
		/// <param name="parameterName">
		/// The associated parameter name. The output will be non-<see langword="null"/> if the
		/// argument to the parameter specified is non-<see langword="null"/>.
		/// </param>
		public NotNullIfNotNullAttribute(string parameterName) => ParameterName = parameterName;

		/// <summary> Gets the associated parameter name. </summary>
		public string ParameterName { get; }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that when a method returns <see cref="ReturnValue"/>, the parameter
	/// will not be <see langword="null"/> even if the corresponding type allows it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class NotNullWhenAttribute : Attribute
	{
		/// <summary>Initializes the attribute with the specified return value condition.</summary>
		/// <param name="returnValue">
		/// The return value condition. If the method returns this value, the associated parameter will not be <see langword="null"/>.
		/// </param>
		public NotNullWhenAttribute(bool returnValue) => ReturnValue = returnValue;

		/// <summary>Gets the return value condition.</summary>
		public bool ReturnValue { get; }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Used to indicate to the compiler that a <see langword="scoped"/> <see langword="ref"/>
	/// field, method return should be treated as <see langword="ref"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class UnscopedRefAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UnscopedRefAttribute" />
		/// </summary>
		public UnscopedRefAttribute() { }
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>
	/// Specifies that the method never returns.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class DoesNotReturnAttribute : Attribute
	{
		/// <summary>
		/// Code after a call to a method marked this way is treated as unreachable during flow
		/// analysis. The method body must really never return, or that analysis becomes wrong.
		/// </summary>
		public DoesNotReturnAttribute() { }
	}
}
