/*
 * Contract for starting a voice call to a number or opening a message.
 */
namespace EvraTo.Mobile.Seafarer.Interface
{
  public  interface IVoiceCall
    {
        void InitiateVoiceCall(string number);
        void InitiateMessage();
        
    }
}
