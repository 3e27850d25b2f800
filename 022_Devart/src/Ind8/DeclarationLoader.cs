using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Ind8{
/// <summary>
/// Takes queued requests one at a time and raises kn9q with each loaded result until the queue is
/// empty or Moxv cancels the run.
/// </summary>
internal class DeclarationLoader: Mnl7{
private readonly Queue<On3d> requests=new Queue<On3d>();
private volatile CancellationTokenSource cancellationSource;
private EventHandler<onlA> loaded;

public event EventHandler<onlA> kn9q
{
add=>loaded+=value;
remove=>loaded-=value;
}

public void Add(On3d request)
{
requests.Enqueue(request);
}

public void Moxv()
{
cancellationSource?.Cancel();
}

public async void yoxy(IWaitable obj)
{
// A run is already in progress and has not been cancelled, so its loop will also pick up anything
// queued since it started.
if(cancellationSource!=null&&!cancellationSource.IsCancellationRequested)
return;
obj.BeginWait();
var source=new CancellationTokenSource();
cancellationSource=source;

try{
using(source)
{
var cancellationToken=source.Token;

await ProcessRequestsAsync(cancellationToken);
}
}
finally{
obj.EndWait();

// The using block has already disposed this source, and disposing twice is harmless. Clearing the
// field, unless a newer run has already replaced it, lets the next yoxy call start a new run.
source.Dispose();
if(cancellationSource==source)
cancellationSource=null;
}
}

private async Task ProcessRequestsAsync(CancellationToken cancellationToken)
{
var declarationRepository=Devart.Shell.ServiceManager.GetService<IDeclarationRepository>();

while(!cancellationToken.IsCancellationRequested)
{
var request=requests.Count>0 ? requests.Dequeue() : null;

if(request==null)
break;

// When the request has child entries, the first child's object is loaded instead of the request's
// own.
var obj=request.rn3I()?.Count>0 ? (CnIA)request.rn3I()[0].Cn3X() : (CnIA)request.Cn3X();
var loadUpResult=await declarationRepository.LoadUpAsync(obj.vnIb());

// Cancellation may arrive while the load is awaited, so the result is dropped instead of being
// reported late.
if(cancellationToken.IsCancellationRequested)
break;
loaded?.Invoke(this,new onlA(request,loadUpResult));
}
}
}
}
