using System;
using DataAccess;
using GothicQuestVerwaltung.Interface;

namespace GothicQuestVerwaltung.Model
{
    [DataClass("ValidatorSettings")]
    public class ValidatorSettings : DataObject
    {
        private IValidateData _instance;

        [DataField(PrimaryKey = true)]
        public string ClassName { get; set; }

        [DataField]
        public bool IsActive { get; set; }

        /// <summary>
        /// The name shown in the settings list.
        /// </summary>
        public string Text => ClassName;

        /// <summary>
        /// The validator that ClassName names, created on first use.
        /// </summary>
        public IValidateData Instance => _instance ?? (_instance = (IValidateData)Activator.CreateInstance(Type.GetType(ClassName)));
    }
}
