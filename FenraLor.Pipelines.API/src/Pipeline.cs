/*
 * Plain pipeline record: a 64-bit ID, a name, a description, a project id and the settings held as
 * one string in SettingsJXL.
 */
using System;
using System.Net.Http.Headers;

namespace FenraLor.Pipelines.API
{
    public class Pipeline
    {
        public Int64 ID { get; set; }
        
        public string Name { get; set; }
        
        public string Description { get; set; }
        
        public string SettingsJXL { get; set; }
        
        public string ProjectId { get; set; }
    }
}
