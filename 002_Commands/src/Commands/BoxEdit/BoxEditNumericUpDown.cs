using Rhino.UI.Controls;

namespace Commands.Commands.BoxEdit
{
  /// <summary>
  /// The number box of one BoxEdit field. It shows its view model's value (the change from the
  /// current size when the field is relative, where the view model keeps the change), hands a
  /// typed value to the view model, marks typed keys so a relative field takes the value as
  /// absolute, and follows the view model's enabled state.
  /// </summary>
  class BoxEditNumericUpDown : NumericUpDownWithUnitParsing
  {
    readonly BoxEditNumericUpDownViewModel m_view_model;
    bool m_showing;

    public BoxEditNumericUpDown(BoxEditNumericUpDownViewModel viewModel)
      : base(true)
    {
      m_view_model = viewModel;
      ShowViewModel();
      viewModel.PropertyChanged += (sender, e) =>
      {
        if (e.PropertyName == nameof(BoxEditNumericUpDownViewModel.Value) || e.PropertyName == nameof(BoxEditNumericUpDownViewModel.Enabled))
          ShowViewModel();
      };
      KeyDown += (sender, e) => m_view_model.KeyDown();
      ValueChanged += (sender, e) =>
      {
        // Values shown from the view model are not handed back to it.
        if (!m_showing)
          m_view_model.Set(Value);
      };
    }

    public BoxEditNumericUpDownViewModel ViewModel => m_view_model;

    void ShowViewModel()
    {
      m_showing = true;
      Value = m_view_model.Value;
      Enabled = m_view_model.Enabled;
      m_showing = false;
    }
  }
}
