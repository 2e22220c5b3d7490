using System;

namespace Library {
  /// <summary>
  /// Progress of a calculation in percent (0 to 100)
  /// </summary>
  public delegate void CallbackProdCalcProgress(int percent);

  /// <summary>
  /// ProdCalc class: the base of a product calculator plug-in
  /// </summary>
  public abstract class ProdCalc {
    /// <summary>
    /// VNum string
    /// </summary>
    public string VNum;

    /// <summary>
    /// Comment string
    /// </summary>
    public string Comment;

    /// <summary>
    /// RPath string
    /// </summary>
    public string RPath;

    /// <summary>
    /// Progress callback (null when none)
    /// </summary>
    public CallbackProdCalcProgress Progress;

    /// <summary>
    /// Default constructor
    /// </summary>
    public ProdCalc() {
      VNum = string.Empty;
      Comment = string.Empty;
      RPath = string.Empty;
      Progress = null;
    }

    /// <summary>
    /// DoCalc - virtual method
    /// </summary>
    public virtual void DoCalc(
      ProdProfile Profile,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      string Action) {
    }

    /// <summary>
    /// Round to the given decimals, halves away from zero
    /// </summary>
    protected static decimal Round(decimal d, int decimals) {
      return Math.Round(d, decimals, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Round up (towards plus infinity) to the given decimals
    /// </summary>
    protected static decimal RoundUp(decimal d, int decimals) {
      decimal f = Scale(decimals);
      return Math.Ceiling(d * f) / f;
    }

    /// <summary>
    /// Round down (towards minus infinity) to the given decimals
    /// </summary>
    protected static decimal RoundDown(decimal d, int decimals) {
      decimal f = Scale(decimals);
      return Math.Floor(d * f) / f;
    }

    /// <summary>
    /// Average of two values
    /// </summary>
    protected static decimal Average(decimal a, decimal b) {
      return (a + b) / 2m;
    }

    private static decimal Scale(int decimals) {
      decimal f = 1m;
      for (int i = 0; i < decimals; i++) {
        f *= 10m;
      }
      return f;
    }
  }
}
