/*
 * Runs a control's validation check on demand: each read of IsValid calls Validate, counts a null
 * Validate as passing, and then calls Valid or Invalid if set, so reading it has side effects.
 */
using Eto.Forms;
using System;

namespace ValidationClient.UI
{
  public class ControlValidator
  {
    public Control Target { get; set; }
    public Func<bool> Validate { get; set; }
    public Action Valid { get; set; }
    public Action Invalid { get; set; }

    public bool IsValid
    {
      get
      {
        if (Validate == null)
        {
          if (Valid != null)
            Valid();
          return true;
        }

        if (Validate())
        {
          if (Valid != null)
            Valid();
          return true;
        }
        else
        {
          if (Invalid != null)
            Invalid();
          return false;
        }
      }
    }
  }
}
