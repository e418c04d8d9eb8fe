using System;
using System.Collections.Generic;

namespace Solrator.Windows
{
    /// <summary>
    /// Asks for a new model's name and options: ModelDialog on a new, empty model.
    /// </summary>
    public class NewModelDialog : ModelDialog
    {
        public NewModelDialog() :
            this(new Model())
        {
        }

        private NewModelDialog(Model model) :
            base(model)
        {
            this.model = model;
            this.Text = "New Model";
        }

        /// <summary>
        /// The name entered, once the dialog closed with OK.
        /// </summary>
        public string ModelName
        {
            get { return model.Name; }
        }

        /// <summary>
        /// The options entered, once the dialog closed with OK.
        /// </summary>
        public List<string> Options
        {
            get { return model.Options; }
        }

        private Model model;
    }
}
