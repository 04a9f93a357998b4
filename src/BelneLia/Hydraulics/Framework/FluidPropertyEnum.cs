/// <summary>
/// The phase properties that cSharpFluid.SetFluid and GetFluid read and write.
/// </summary>
internal enum FluidPropertyEnum
{
	AreaOccupiedPerCent,
	Cp,
	Cv,
	Density,
	Enthalpy,
	ImposedSuperficialVelocity,
	InternalEnergy,
	Pressure,
	Temperature,
	Velocity,
	Viscosity,
	EqMassFraction
}
