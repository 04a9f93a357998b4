namespace BelneLia.Hydraulics.SolversInterfaces
{
    /// <summary>Solver adapter of a bend.</summary>
    public interface IPlacBend
    {
    }

    /// <summary>Solver adapter of a bleed.</summary>
    public interface IPlacBleed
    {
    }

    /// <summary>Solver adapter of a compressor.</summary>
    public interface IPlacCompressor
    {
    }

    /// <summary>Solver adapter of a control valve.</summary>
    public interface IPlacControlValve
    {
    }

    /// <summary>Solver adapter of a flare tip.</summary>
    public interface IPlacFlareTip
    {
    }

    /// <summary>Solver adapter of a multi-segment pipe.</summary>
    public interface IPlacMultiSegPipe
    {
    }

    /// <summary>Solver adapter of an orifice.</summary>
    public interface IPlacOrifice
    {
    }

    /// <summary>Solver adapter of a pipe segment.</summary>
    public interface IPlacPipeSegment
    {
    }

    /// <summary>Solver adapter of a pump.</summary>
    public interface IPlacPump
    {
    }

    /// <summary>Solver adapter of a relief valve.</summary>
    public interface IPlacReliefValve
    {
    }

    /// <summary>Solver adapter of a separator.</summary>
    public interface IPlacSeparator
    {
    }

    /// <summary>Solver adapter of a swage.</summary>
    public interface IPlacSwage
    {
    }

    /// <summary>Solver adapter of a tee.</summary>
    public interface IPlacTJunction
    {
    }

    /// <summary>Solver adapter of a valve.</summary>
    public interface IPlacValve
    {
    }
}
