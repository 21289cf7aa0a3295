using System;

namespace TDSWebDeploy.Services.Contracts
{
  public interface IDatabaseProperties
  {
    DateTime GetDateValue(string propertyName, DateTime defaultValue);
    string GetStringValue(string propertyName);
    void Remove(string propertyName);
    void SetDateValue(string propertyName, DateTime newValue);
    void SetStringValue(string propertyName, string newValue);
  }
}
